/*
 * Defines a resource tree node for encoders that reports its own type name and icon index, and
 * applies that icon to the node's appearance when constructed.
 */
using System.Text;
using Infragistics.Win.UltraWinTree;

namespace QuickBuilder.ProjectResources
{
    public class Encoder : ResourceObjectNode
    {
        public Encoder()
            : base()
        {
            this.Override.NodeAppearance.Image = IconIndex;
        }


        public override int IconIndex
        {
            get
            {
                return 25;
            }
        }

        public override string TypeName
        {
            get
            {
                return "Encoder";
            }
        }
    }
}
