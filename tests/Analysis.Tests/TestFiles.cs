using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using ASC_PARSER;
using DataProcessing;
using Xunit;

// Asc2DataSet keeps its reader in static fields, and Windows Forms under Mono wants one thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestFiles
{
    public static string Write(string content, Encoding encoding = null)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, content, encoding ?? Encoding.ASCII);
        return path;
    }

    /// <summary>Imports semicolon-separated text as the program does, with every row kept.</summary>
    public static DataSet Import(string content, Dictionary<string, string> columnTypes = null)
    {
        return new Asc2DataSet(Asc2DataSet.FileEncoding.ASCII_ENCODING, ";").ConvertWithSplit(CultureInfo.InvariantCulture.NumberFormat, Write(content), true, columnTypes, new Dictionary<string, List<StringRange>>(), true);
    }
}
