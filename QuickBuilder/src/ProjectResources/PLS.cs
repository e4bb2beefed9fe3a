/*
 * Tree node for a PLS resource that shows icon 31 in the tree and reports "PLS" as its type name,
 * taking every other behavior from ResourceObjectNode.
 */
using Infragistics.Win.UltraWinTree;
using System.Drawing;

namespace QuickBuilder.ProjectResources
{
    public class PLS : ResourceObjectNode, ILogical
    {
        
        public PLS() : base()
        {
            this.Override.NodeAppearance.Image = IconIndex;
        }


        #region ResourceObjectNode Implementation
        
        public override int IconIndex
        {
            get { return 31; }
        }

        public override string TypeName
        {
            get { return "PLS"; }
        }
        #endregion
    }

}
