/*
 * Declares two events, both typed by delegates defined in Common, for implementers to raise.
 */
using System.Windows.Forms;

namespace DataProcessing{
      public interface EventInterface{
        event Common.onRowSelection RowSelectionEvent;
        event Common.onEndRowSelection EndRowSelectionEvent;
    }
}
