/*
 * Supplies items for a configuration list. Each item wraps itself in a ListViewItem's Tag so the
 * list entry leads back to the object. The page-settings item exposes a PageSettings for
 * property-grid editing. It keeps its own copies of margins, size and orientation in hundredths of
 * an inch and shows them in inches. Its setters write both the copy and the PageSettings. Two
 * converters offer drop-down lists of paper size and source names, taken from lists the item built
 * when it was constructed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Collections.Generic;
using QuickBuilder.Project;

namespace QuickBuilder.Util
{
    public class ConfigGridItem
    {
        readonly String name;
        public ConfigGridItem(String name)
        {
            this.name = name;
        }
        public ListViewItem getListViewItem()
        {
            // Setting Tag to this lets code that handles the list item recover the ConfigGridItem
            // behind it.
            return new ListViewItem(name) { Tag = this };
        }
        /// <summary>
        /// The base item has no icon; subclasses override this to supply one.
        /// </summary>
        public virtual Image getIconImage() { return null; }
    }

    public class ConfigGridItemPageSettings:ConfigGridItem
    {
        public PageSettings ps;
        public List<String> paperSizeNames;
        public List<String> paperSourceNames;
        public int _top;
        public int _bottom;
        public int _left;
        public int _right;
        public int _width;
        public int _height;
        public bool _landscape;

        /// <summary>
        /// Takes a snapshot of the printer's paper size and source names, plus the current margins,
        /// size and orientation. Later printer changes are not reflected in these lists.
        /// </summary>
        public ConfigGridItemPageSettings(PageSettings ps):base("Page Settings")
        {
            this.ps = ps;

            PrinterSettings printer = ps.PrinterSettings;
            paperSizeNames = new List<string>();
            foreach (PaperSize size in printer.PaperSizes)
            {
                if (size.Kind != PaperKind.Custom) // kind custom not allowed
                    paperSizeNames.Add(size.PaperName);
            }
            paperSourceNames = new List<string>();
            foreach (PaperSource size in printer.PaperSources)
            {
                paperSourceNames.Add(size.SourceName);
            }

            _landscape = ps.Landscape;
            _top = ps.Margins.Top;
            _bottom = ps.Margins.Bottom;
            _left = ps.Margins.Left;
            _right = ps.Margins.Right;
            // PaperSize and Margins use hundredths of an inch, so a width of 850 means 8.5 inches.
            _width = ps.PaperSize.Width;
            _height = ps.PaperSize.Height;
        }
        public override Image getIconImage()
        {
            return Properties.Resources.document;
        }

        #region properties

        [Description("Size of the paper")]
        [TypeConverter(typeof(PaperSizeConverter))]
        [Category("Paper")]
        [Browsable(true)]
        public String PaperSize
        {
            get { return ps.PaperSize.PaperName; }
            // Scans the printer's sizes for an exact, case-sensitive name match. A name that
            // matches nothing leaves the settings untouched. On a match, the cached orientation,
            // width and height are refreshed from ps.
            set
            {
                foreach (PaperSize size in ps.PrinterSettings.PaperSizes)
                {
                    if (value.Equals(size.PaperName))
                    {
                        ps.PaperSize = size;
                        _landscape = ps.Landscape;
                        _width = ps.PaperSize.Width;
                        _height = ps.PaperSize.Height;
                        return;
                    }
                }
            }
        }

        [Category("Paper")]
        [TypeConverter(typeof(PaperSourceConverter))]
        [Browsable(true)]
        [Description("Source for the paper")]
        public String PaperSource
        {
            get { return ps.PaperSource.SourceName; }
            // Works the same way as PaperSize, matching on SourceName. It also refreshes the
            // cached orientation and size after the new source is assigned.
            set
            {
                foreach (PaperSource size in ps.PrinterSettings.PaperSources)
                {
                    if (value.Equals(size.SourceName))
                    {
                        ps.PaperSource = size;
                        _landscape = ps.Landscape;
                        _width = ps.PaperSize.Width;
                        _height = ps.PaperSize.Height;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// ReadOnly stops property-grid edits, but code can still call the setter.
        /// </summary>
        [Category("Paper")]
        [ReadOnly(true)]
        [Description("Width of the paper in inches")]
        public double Width
        {
            get { return hToDouble(_width); }
            // Converts inches to hundredths and writes the result to both ps and the cached field.
            // For example, 8.5 becomes 850.
            set { _width=ps.PaperSize.Width = doubleToH(value); }
        }

        [Category("Paper")]
        [ReadOnly(true)]
        [Description("Height of the paper in inches")]
        public double Height
        {
            get { return hToDouble(_height); }
            set { _height=ps.PaperSize.Height = doubleToH(value); }
        }

        [Description("Orientation for the paper")]
        [Category("Orientation")]
        public bool Landscape
        {
            get { return _landscape; }
            set { _landscape=ps.Landscape = value; }
        }

        [Category("Margins")]
        [Description("Top Margin in inches")]
        public double Top
        {
            get { return hToDouble(_top); }
            // For example, a top margin of 0.75 inches is stored as 75 in both Margins.Top and
            // _top.
            set { _top=ps.Margins.Top = doubleToH(value); }
        }

        [Category("Margins")]
        [Description("Bottom Margin in inches")]
        public double Bottom
        {
            get { return hToDouble(_bottom); }
            set { _bottom=ps.Margins.Bottom = doubleToH(value); }
        }

        [Category("Margins")]
        [Description("Left Margin in inches")]
        public double Left
        {
            get { return hToDouble(_left); }
            set { _left=ps.Margins.Left = doubleToH(value); }
        }

        [Category("Margins")]
        [Description("Right Margin in inches")]
        public double Right
        {
            get { return hToDouble(_right); }
            set { _right=ps.Margins.Right = doubleToH(value); }
        }
        #endregion

        #region utility
        /// <summary>
        /// Divides by 100.0 so the result stays fractional: 1100 becomes 11.0, not 11.
        /// </summary>
        static double hToDouble(int hundreths)
        {
            return hundreths / 100.0;
        }
        /// <summary>
        /// Rounds to the nearest hundredth: 0.57 becomes 57.
        /// </summary>
        static int doubleToH(double dbl)
        {
            // Math.Round rounds halves to even, so 0.125 inches (12.5) becomes 12 rather than 13.
            return (int)Math.Round(dbl * 100);
        }
        #endregion
    }

    /// <summary>
    /// Supplies the paper size drop-down. Because the values are exclusive, the grid accepts only
    /// names from the list.
    /// </summary>
    public class PaperSizeConverter : StringConverter
    {

        /// <summary>
        /// Establishes that the list of available 
        /// standard values is a fixed collection.
        /// </summary>
        /// <param name="context">ITypeDescriptorContext</param>
        /// <returns>True or False if its an exclusive collection.</returns>
        /// <remarks>
        /// If you need to change the values in the standard values collection
        /// at run-time you need to return False. 
        /// </remarks>
        public override bool GetStandardValuesSupported(
                                ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection
                    GetStandardValues(ITypeDescriptorContext context)
        {
            // When the edited object is not a ConfigGridItemPageSettings, an empty list is
            // offered.
            if (context.Instance is ConfigGridItemPageSettings)
            {
                ConfigGridItemPageSettings configGridItem
                            = context.Instance as ConfigGridItemPageSettings;

                // The list is the name snapshot taken in the item's constructor, which already
                // excludes custom sizes.
                return new TypeConverter.StandardValuesCollection(
                    configGridItem.paperSizeNames);
            }
            else
            {
                return new TypeConverter
                    .StandardValuesCollection(new string[0]);
            }
        }
    }
    /// <summary>
    /// Mirrors PaperSizeConverter, offering the snapshot of paper source names instead.
    /// </summary>
    public class PaperSourceConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(
                                ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection
                    GetStandardValues(ITypeDescriptorContext context)
        {
            if (context.Instance is ConfigGridItemPageSettings)
            {
                ConfigGridItemPageSettings configGridItem
                            = context.Instance as ConfigGridItemPageSettings;

                return new TypeConverter.StandardValuesCollection(
                    configGridItem.paperSourceNames);
            }
            else
            {
                return new TypeConverter
                    .StandardValuesCollection(new string[0]);
            }
        }
    }
}
