/*
 * Bundles what a closing window reports: its definition, its per-load unique ID, and an untyped
 * Result that is null when no result was set.
 */
using DorlaVia.View.Window;

namespace DorlaVia.View.Window
{
    public class WindowReturnData
    {
        public WindowDefinition WindowDefinition;
        public int              UniqueID;
        public object           Result;

        public WindowReturnData(WindowDefinition windowDefinition, int uniqueID, object result)
        {
            WindowDefinition = windowDefinition;
            UniqueID = uniqueID;
            Result   = result;
        }
    }
}
