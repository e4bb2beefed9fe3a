/*
 * Box node whose label starts as "?" and is edited in place through a combo-box editor.
 */
#region Using directives

using Northwoods.Go;

#endregion

namespace QuickBuilder
{
    public class FBDVarCon : GoBoxNode
    {
        public FBDVarCon()
        {
            this.Text = "?";
            this.Label.Editable = true;
            this.Label.EditorStyle = GoTextEditorStyle.ComboBox;
        }
    }
}
