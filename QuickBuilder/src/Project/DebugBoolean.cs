/*
 * Displays a 32-bit integer as decimal, eight-digit hex and 32-digit binary text, with a set and a
 * clear radio button for each bit, and lets the user flip one bit per click. The constructor
 * paints the starting value through updateBoolean, and updateBooleanInvoke repaints when a
 * different value is passed in. A click handler reads the shown decimal back and changes the bit
 * named by the button's Tag. It hands the one-bit mask to monWindow when one is attached, then
 * either closes the form on a false reply or repaints the boxes and the button pair.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LorriRio;
using QuickScope;
using QuickBuilder.ProjectResources;
using QuickBuilder;

namespace QuickBuilder.Project
{
    public partial class DebugBoolean : Form
    {
        /// <summary>
        /// Starts true, and the only assignment of false in this class is in btn_Write_Click, just
        /// before it closes the form. The Done button, the Escape key, a false reply from monWindow
        /// and the window's own close box all leave it true. A caller reading it after the dialog
        /// ends can therefore tell only that one exit apart from the rest.
        /// </summary>
        public bool cancelled = true;
        /// <summary>
        /// Holds the integer last painted or produced by a bit click. updateBooleanInvoke compares
        /// new input against it to skip repaints. The click handlers write their result here but
        /// read the current bits from text_Decimal rather than from this field.
        /// </summary>
        public int value;
        public ResourceObjectNode activeValue;
        
        private bool inited = false;
        /// <summary>
        /// Null means bit clicks change only this dialog. When it is set, each click passes a
        /// one-bit mask to setBinaryMask or clearBinaryMask, and a false return closes the form
        /// before the display is repainted.
        /// </summary>
        public DebugWatchWindow monWindow = null;

        /// <summary>
        /// Taken only by updateBoolean, so two calls of that method cannot interleave their writes
        /// to value and to the controls.
        /// </summary>
        private readonly object mutex = new object();

        /// <summary>
        /// Builds the dialog for one named integer and paints it before the form is shown, so it
        /// opens already displaying the value rather than the zeros the designer put in the text
        /// boxes.
        /// </summary>
        public DebugBoolean(string name, int value)
        {
            // Stored before the controls exist. updateBoolean below stores the same number again
            // under its lock, so the field matches the display once the constructor returns.
            this.value = value;
            
            // Must run before updateBoolean, because the three text boxes and the 64 radio buttons
            // are null until InitializeComponent creates them, and updateBoolean writes to them
            // directly.
            InitializeComponent();

            // The name is appended to the caption that InitializeComponent sets, so a name of
            // Flags gives the title "Read/Write Binary - Flags".
            this.Text = this.Text + name;

            // For value 5 the boxes read 5, 00000005 and 29 zeros followed by 101. Bits 0 and 2
            // get their set button checked and green, and the other 30 bits get their clear button
            // checked and red.
            updateBoolean(value);
        }

        // - - - - - - - - - - - - -
        // updateBooleanInvoke
        // - - - - - - - - - - - - -

        public void updateBooleanInvoke(int value)
        {
            // The field was last written by the constructor or by a bit click. A call carrying the
            // starting value, or the value a click just produced (8 after setting bit 3 from 0,
            // say), returns here without touching a single control.
            if (this.value == value)            // if same value then stop here!
            {
                return;
            }

            // Stored before any control is touched, so the next call compares against this number.
            this.value = value;

            // Each change in this method is handed to InvokeControlAction as the target control
            // plus a delegate that receives it, where updateBoolean sets properties directly. The
            // delegates capture the parameter value, so they show this call's number.
            InvokeControlAction<TextBox>(text_Decimal, (Action<TextBox>)(delegate(TextBox txt) { txt.Text = value.ToString(); }));
            // X8 writes eight uppercase hex digits with leading zeros: 255 becomes 000000FF and -1
            // becomes FFFFFFFF.
            InvokeControlAction<TextBox>(text_Hex, (Action<TextBox>)(delegate(TextBox txt) { txt.Text = value.ToString("X8"); }));
            // Base 2 of a negative int yields its full 32-bit two's-complement pattern, so PadLeft
            // adds zeros only for values of 0 or more. For example, 10 becomes 1010 with 28 zeros
            // in front.
            InvokeControlAction<TextBox>(text_Binary, (Action<TextBox>)(delegate(TextBox txt) { txt.Text = (Convert.ToString((Int32)value, 2)).PadLeft(32, '0'); }));

            // Declared outside the for header. The loop runs for index 0 through 31 and stops when
            // index reaches 32, one pass per bit.
            int index = 0;

            for (; index != 32; index++)
            {
                // bitVal shifted left by index is the mask for this bit: index 4 gives 0x10 (16).
                // Index 31 gives 0x80000000, which as an Int32 is int.MinValue, so that test is
                // non-zero exactly when value is negative.
                Int32 bitVal = 0x1;
                // The Int16 is widened back to int for the << operator, and its values here stay
                // between 0 and 31.
                Int16 shift = (Int16)index;

                //  bit is set
                if ((value & (bitVal << shift)) != 0)
                {
                    // A 1 bit checks and greens its set button, then unchecks its clear button and
                    // restores the system Control colour. The partner has to be reset by hand.
                    // Every button has AutoCheck off in InitializeComponent, and each GroupBox
                    // holds all eight buttons of four bits, so checking one leaves the others as
                    // they are.
                    switch (index)
                    {
                        // Bit 31 is the sign bit, so any negative value, such as -8 (FFFFFFF8),
                        // reaches this case.
                        case 31:
                            InvokeControlAction<RadioButton>(rb_set31, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set31, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear31, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear31, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 30 has mask 0x40000000, so any value from 1073741824 to 2147483647
                        // reaches this case.
                        case 30:
                            InvokeControlAction<RadioButton>(rb_set30, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set30, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear30, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear30, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 29 has mask 0x20000000 (536870912). A value of 536870912 shows
                        // 20000000 in the hex box and reaches this case.
                        case 29:
                            InvokeControlAction<RadioButton>(rb_set29, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set29, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear29, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear29, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 28:
                            InvokeControlAction<RadioButton>(rb_set28, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set28, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear28, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear28, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 27 (mask 0x08000000) is the leftmost bit of the second group box,
                        // whose caption reads 27 26 25 24.
                        case 27:
                            InvokeControlAction<RadioButton>(rb_set27, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set27, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear27, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear27, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 26:
                            InvokeControlAction<RadioButton>(rb_set26, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set26, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear26, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear26, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 25:
                            InvokeControlAction<RadioButton>(rb_set25, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set25, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear25, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear25, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 24 (0x01000000, 16777216) is the lowest bit of the top byte.
                        // 16777216 itself lands here and in no other case of this switch.
                        case 24:
                            InvokeControlAction<RadioButton>(rb_set24, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set24, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear24, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear24, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 23:
                            InvokeControlAction<RadioButton>(rb_set23, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set23, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear23, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear23, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 22 has mask 0x00400000 (4194304). Any value whose third hex digit
                        // from the left is 4 through 7 or C through F reaches this case.
                        case 22:
                            InvokeControlAction<RadioButton>(rb_set22, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set22, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear22, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear22, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 21:
                            InvokeControlAction<RadioButton>(rb_set21, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set21, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear21, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear21, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 20 has mask 0x00100000 (1048576), which the hex box shows as the 1
                        // in 00100000.
                        case 20:
                            InvokeControlAction<RadioButton>(rb_set20, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set20, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear20, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear20, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 19:
                            InvokeControlAction<RadioButton>(rb_set19, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set19, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear19, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear19, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 18:
                            InvokeControlAction<RadioButton>(rb_set18, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set18, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear18, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear18, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 17:
                            InvokeControlAction<RadioButton>(rb_set17, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set17, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear17, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear17, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 16 (0x10000, 65536) is the lowest bit of the upper half. 65536
                        // itself reaches this case and no other case of this switch.
                        case 16:
                            InvokeControlAction<RadioButton>(rb_set16, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set16, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear16, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear16, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 15:
                            InvokeControlAction<RadioButton>(rb_set15, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set15, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear15, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear15, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 14 has mask 0x4000 (16384). A value of 16384 shows 00004000 in hex.
                        case 14:
                            InvokeControlAction<RadioButton>(rb_set14, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set14, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear14, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear14, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 13:
                            InvokeControlAction<RadioButton>(rb_set13, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set13, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear13, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear13, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 12 has mask 0x1000 (4096). A value of 4096 shows 00001000 in hex.
                        case 12:
                            InvokeControlAction<RadioButton>(rb_set12, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set12, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear12, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear12, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 11:
                            InvokeControlAction<RadioButton>(rb_set11, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set11, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear11, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear11, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 10 has mask 0x400 (1024). A value of 1024 lights this set button
                        // alone.
                        case 10:
                            InvokeControlAction<RadioButton>(rb_set10, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set10, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear10, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear10, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 9:
                            InvokeControlAction<RadioButton>(rb_set9, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set9, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear9, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear9, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 8 has mask 0x100 (256). The value 300, which is 0x12C, reaches this
                        // case as well as the cases for bits 5, 3 and 2.
                        case 8:
                            InvokeControlAction<RadioButton>(rb_set8, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set8, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear8, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear8, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 7:
                            InvokeControlAction<RadioButton>(rb_set7, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set7, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear7, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear7, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 6 has mask 0x40 (64). Values 64 through 127 all reach this case.
                        case 6:
                            InvokeControlAction<RadioButton>(rb_set6, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set6, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear6, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear6, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 5:
                            InvokeControlAction<RadioButton>(rb_set5, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set5, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear5, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear5, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 4 (0x10, 16) is the lowest bit of the second hex digit from the
                        // right.
                        case 4:
                            InvokeControlAction<RadioButton>(rb_set4, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set4, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear4, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear4, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 3:
                            InvokeControlAction<RadioButton>(rb_set3, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set3, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear3, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear3, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 2 has mask 4, so the values 4, 5, 6 and 7 all reach this case.
                        case 2:
                            InvokeControlAction<RadioButton>(rb_set2, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set2, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear2, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear2, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 1:
                            InvokeControlAction<RadioButton>(rb_set1, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set1, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear1, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear1, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 0 is set in every odd value, so 1, 3 and -1 all reach this case.
                        case 0:
                            InvokeControlAction<RadioButton>(rb_set0, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_set0, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Green; }));
                            InvokeControlAction<RadioButton>(rb_clear0, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_clear0, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;
                    }
                }
                else
                {
                    // A 0 bit gets the mirror treatment: its clear button is checked and red, and
                    // its set button is unchecked and back to Control colour. Each pass writes
                    // both buttons of the pair, so a bit that flipped since the last call ends
                    // with exactly one of its two buttons lit.
                    switch (index)
                    {
                        // Bit 31 is 0 for every value of 0 or more, so all non-negative values
                        // reach this case.
                        case 31:
                            InvokeControlAction<RadioButton>(rb_clear31, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear31, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set31, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set31, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 30:
                            InvokeControlAction<RadioButton>(rb_clear30, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear30, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set30, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set30, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 29:
                            InvokeControlAction<RadioButton>(rb_clear29, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear29, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set29, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set29, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 28 is 0 in 0x0FFFFFFF (268435455), the largest value whose whole top
                        // hex digit is zero.
                        case 28:
                            InvokeControlAction<RadioButton>(rb_clear28, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear28, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set28, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set28, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 27 (0x08000000) is 0 for every value from 0 to 134217727.
                        case 27:
                            InvokeControlAction<RadioButton>(rb_clear27, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear27, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set27, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set27, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 26:
                            InvokeControlAction<RadioButton>(rb_clear26, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear26, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set26, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set26, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 25:
                            InvokeControlAction<RadioButton>(rb_clear25, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear25, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set25, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set25, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 24 is 0 for any non-negative value below 16777216, because such
                        // values fit in the lower three bytes.
                        case 24:
                            InvokeControlAction<RadioButton>(rb_clear24, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear24, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set24, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set24, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 23 (0x00800000) is 0 for every value from 0 to 8388607.
                        case 23:
                            InvokeControlAction<RadioButton>(rb_clear23, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear23, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set23, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set23, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 22:
                            InvokeControlAction<RadioButton>(rb_clear22, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear22, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set22, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set22, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 21:
                            InvokeControlAction<RadioButton>(rb_clear21, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear21, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set21, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set21, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 20 is 0 in 1048575 (0x000FFFFF), where only the lowest five hex
                        // digits are filled.
                        case 20:
                            InvokeControlAction<RadioButton>(rb_clear20, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear20, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set20, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set20, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 19:
                            InvokeControlAction<RadioButton>(rb_clear19, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear19, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set19, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set19, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 18:
                            InvokeControlAction<RadioButton>(rb_clear18, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear18, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set18, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set18, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 17:
                            InvokeControlAction<RadioButton>(rb_clear17, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear17, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set17, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set17, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 16 is 0 in 65535 (0000FFFF), the largest value whose upper 16 bits
                        // are all zero.
                        case 16:
                            InvokeControlAction<RadioButton>(rb_clear16, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear16, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set16, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set16, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 15:
                            InvokeControlAction<RadioButton>(rb_clear15, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear15, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set15, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set15, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 14:
                            InvokeControlAction<RadioButton>(rb_clear14, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear14, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set14, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set14, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 13 (0x2000) is 0 for every value from 0 to 8191.
                        case 13:
                            InvokeControlAction<RadioButton>(rb_clear13, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear13, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set13, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set13, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 12 is 0 in 4095 (0x00000FFF) and in every smaller non-negative
                        // value.
                        case 12:
                            InvokeControlAction<RadioButton>(rb_clear12, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear12, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set12, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set12, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 11:
                            InvokeControlAction<RadioButton>(rb_clear11, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear11, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set11, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set11, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 10:
                            InvokeControlAction<RadioButton>(rb_clear10, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear10, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set10, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set10, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 9 (0x200) is 0 for every value from 0 to 511.
                        case 9:
                            InvokeControlAction<RadioButton>(rb_clear9, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear9, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set9, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set9, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 8 is 0 in every value from 0 to 255.
                        case 8:
                            InvokeControlAction<RadioButton>(rb_clear8, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear8, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set8, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set8, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 7:
                            InvokeControlAction<RadioButton>(rb_clear7, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear7, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set7, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set7, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 6:
                            InvokeControlAction<RadioButton>(rb_clear6, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear6, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set6, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set6, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 5 (0x20) is 0 for every value from 0 to 31.
                        case 5:
                            InvokeControlAction<RadioButton>(rb_clear5, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear5, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set5, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set5, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 4 is 0 for 0 through 15, and also for 32 (0x20).
                        case 4:
                            InvokeControlAction<RadioButton>(rb_clear4, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear4, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set4, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set4, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 3:
                            InvokeControlAction<RadioButton>(rb_clear3, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear3, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set3, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set3, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        case 2:
                            InvokeControlAction<RadioButton>(rb_clear2, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear2, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set2, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set2, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 1 has mask 2, so it is 0 in 0, 1, 4 and 5, and those values reach
                        // this case.
                        case 1:
                            InvokeControlAction<RadioButton>(rb_clear1, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear1, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set1, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set1, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;

                        // Bit 0 is 0 in every even value, so 6 (110) lands here.
                        case 0:
                            InvokeControlAction<RadioButton>(rb_clear0, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = true; }));
                            InvokeControlAction<RadioButton>(rb_clear0, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = Color.Red; }));
                            InvokeControlAction<RadioButton>(rb_set0, (Action<RadioButton>)(delegate(RadioButton txt) { txt.Checked = false; }));
                            InvokeControlAction<RadioButton>(rb_set0, (Action<RadioButton>)(delegate(RadioButton txt) { txt.BackColor = System.Drawing.SystemColors.Control; }));
                            break;
                    }
                }
            }
        }

        // - - - - - - - - - - - - -
        // updateBoolean
        // - - - - - - - - - - - - -

        private void updateBoolean(int value)
        {
            // The whole repaint runs under mutex, so two calls of this method cannot interleave
            // their writes to value and to the controls.
            lock (mutex)
            {
                // Unlike updateBooleanInvoke, there is no equal-value shortcut here; each call
                // repaints all three boxes and all 32 bits.
                this.value = value;

                int index = 0;

                // Each text box is refreshed right after its Text changes, so it repaints at once
                // rather than waiting for the next paint pass.
                text_Decimal.Text = value.ToString();
                text_Decimal.Refresh();
                // The formats are the same as in updateBooleanInvoke: X8 gives 0000002A for 42,
                // and the binary box always shows 32 digits.
                text_Hex.Text = value.ToString("X8");
                text_Hex.Refresh();
                text_Binary.Text = (Convert.ToString((Int32)value, 2)).PadLeft(32, '0');
                text_Binary.Refresh();

                index = 0;

                // Walks bits 0 to 31 with the same mask test as updateBooleanInvoke.
                for (; index != 32; index++)
                {
                    // As in updateBooleanInvoke, 1 shifted by index is the bit's mask, so index 12
                    // gives 0x1000 (4096) and index 31 gives int.MinValue.
                    Int32 bitVal = 0x1;
                    Int16 shift = (Int16)index;

                    //  bit is set
                    if ((value & (bitVal << shift)) != 0)
                    {
                        // Only the set button is checked and made green; its clear partner is not
                        // written. In the constructor's call that is enough, because
                        // InitializeComponent never sets Checked. Every button therefore starts
                        // unchecked, and each pair ends with one button lit.
                        switch (index)
                        {
                            // For value -1 every bit is 1, so all 32 passes land in this switch
                            // and every set button turns green, starting with bit 31 here.
                            case 31:
                                rb_set31.Checked = true;
                                rb_set31.BackColor = Color.Green;
                                break;

                            case 30:
                                rb_set30.Checked = true;
                                rb_set30.BackColor = Color.Green;
                                break;

                            case 29:
                                rb_set29.Checked = true;
                                rb_set29.BackColor = Color.Green;
                                break;

                            // Bit 28 (0x10000000, 268435456) lights this set button when the
                            // starting value's top hex digit is odd.
                            case 28:
                                rb_set28.Checked = true;
                                rb_set28.BackColor = Color.Green;
                                break;

                            case 27:
                                rb_set27.Checked = true;
                                rb_set27.BackColor = Color.Green;
                                break;

                            case 26:
                                rb_set26.Checked = true;
                                rb_set26.BackColor = Color.Green;
                                break;

                            case 25:
                                rb_set25.Checked = true;
                                rb_set25.BackColor = Color.Green;
                                break;

                            // 16777216 (0x01000000) lights this set button and the clear buttons
                            // of all the other 31 bits.
                            case 24:
                                rb_set24.Checked = true;
                                rb_set24.BackColor = Color.Green;
                                break;

                            case 23:
                                rb_set23.Checked = true;
                                rb_set23.BackColor = Color.Green;
                                break;

                            case 22:
                                rb_set22.Checked = true;
                                rb_set22.BackColor = Color.Green;
                                break;

                            case 21:
                                rb_set21.Checked = true;
                                rb_set21.BackColor = Color.Green;
                                break;

                            // Bit 20 (0x00100000, 1048576): a starting value of 1048576 lights
                            // only this set button.
                            case 20:
                                rb_set20.Checked = true;
                                rb_set20.BackColor = Color.Green;
                                break;

                            case 19:
                                rb_set19.Checked = true;
                                rb_set19.BackColor = Color.Green;
                                break;

                            case 18:
                                rb_set18.Checked = true;
                                rb_set18.BackColor = Color.Green;
                                break;

                            case 17:
                                rb_set17.Checked = true;
                                rb_set17.BackColor = Color.Green;
                                break;

                            // For 65537 (0x00010001), bit 16 and bit 0 are the only set buttons
                            // lit.
                            case 16:
                                rb_set16.Checked = true;
                                rb_set16.BackColor = Color.Green;
                                break;

                            case 15:
                                rb_set15.Checked = true;
                                rb_set15.BackColor = Color.Green;
                                break;

                            case 14:
                                rb_set14.Checked = true;
                                rb_set14.BackColor = Color.Green;
                                break;

                            case 13:
                                rb_set13.Checked = true;
                                rb_set13.BackColor = Color.Green;
                                break;

                            // Bit 12 (0x1000, 4096): a starting value of 4097 lights this set
                            // button and bit 0's.
                            case 12:
                                rb_set12.Checked = true;
                                rb_set12.BackColor = Color.Green;
                                break;

                            case 11:
                                rb_set11.Checked = true;
                                rb_set11.BackColor = Color.Green;
                                break;

                            case 10:
                                rb_set10.Checked = true;
                                rb_set10.BackColor = Color.Green;
                                break;

                            case 9:
                                rb_set9.Checked = true;
                                rb_set9.BackColor = Color.Green;
                                break;

                            // Bit 8: a starting value of 256 (0x100) lights only this set button.
                            case 8:
                                rb_set8.Checked = true;
                                rb_set8.BackColor = Color.Green;
                                break;

                            case 7:
                                rb_set7.Checked = true;
                                rb_set7.BackColor = Color.Green;
                                break;

                            case 6:
                                rb_set6.Checked = true;
                                rb_set6.BackColor = Color.Green;
                                break;

                            case 5:
                                rb_set5.Checked = true;
                                rb_set5.BackColor = Color.Green;
                                break;

                            // Bit 4 (0x10): a starting value of 16 lights only this set button.
                            case 4:
                                rb_set4.Checked = true;
                                rb_set4.BackColor = Color.Green;
                                break;

                            case 3:
                                rb_set3.Checked = true;
                                rb_set3.BackColor = Color.Green;
                                break;

                            case 2:
                                rb_set2.Checked = true;
                                rb_set2.BackColor = Color.Green;
                                break;

                            case 1:
                                rb_set1.Checked = true;
                                rb_set1.BackColor = Color.Green;
                                break;

                            // Every odd starting value reaches this case.
                            case 0:
                                rb_set0.Checked = true;
                                rb_set0.BackColor = Color.Green;
                                break;
                        }
                    }
                    else
                    {
                        // A 0 bit checks and reddens only its clear button. Value 0 sends all 32
                        // passes here, so the dialog shows 0, 00000000 and 32 zeros, with every
                        // clear button red.
                        switch (index)
                        {
                            // Any non-negative value reaches this case, which leaves the sign
                            // bit's clear button red.
                            case 31:
                                rb_clear31.Checked = true;
                                rb_clear31.BackColor = Color.Red;
                                break;

                            case 30:
                                rb_clear30.Checked = true;
                                rb_clear30.BackColor = Color.Red;
                                break;

                            case 29:
                                rb_clear29.Checked = true;
                                rb_clear29.BackColor = Color.Red;
                                break;

                            case 28:
                                rb_clear28.Checked = true;
                                rb_clear28.BackColor = Color.Red;
                                break;

                            // Bit 27 is 0 for every starting value from 0 to 134217727, which
                            // reddens this clear button.
                            case 27:
                                rb_clear27.Checked = true;
                                rb_clear27.BackColor = Color.Red;
                                break;

                            case 26:
                                rb_clear26.Checked = true;
                                rb_clear26.BackColor = Color.Red;
                                break;

                            case 25:
                                rb_clear25.Checked = true;
                                rb_clear25.BackColor = Color.Red;
                                break;

                            case 24:
                                rb_clear24.Checked = true;
                                rb_clear24.BackColor = Color.Red;
                                break;

                            case 23:
                                rb_clear23.Checked = true;
                                rb_clear23.BackColor = Color.Red;
                                break;

                            case 22:
                                rb_clear22.Checked = true;
                                rb_clear22.BackColor = Color.Red;
                                break;

                            case 21:
                                rb_clear21.Checked = true;
                                rb_clear21.BackColor = Color.Red;
                                break;

                            // Bit 20 is 0 in 1048575 (000FFFFF), so that starting value reddens
                            // this clear button and the eleven above it.
                            case 20:
                                rb_clear20.Checked = true;
                                rb_clear20.BackColor = Color.Red;
                                break;

                            case 19:
                                rb_clear19.Checked = true;
                                rb_clear19.BackColor = Color.Red;
                                break;

                            case 18:
                                rb_clear18.Checked = true;
                                rb_clear18.BackColor = Color.Red;
                                break;

                            case 17:
                                rb_clear17.Checked = true;
                                rb_clear17.BackColor = Color.Red;
                                break;

                            // Bit 16 is 0 in every value from 0 to 65535.
                            case 16:
                                rb_clear16.Checked = true;
                                rb_clear16.BackColor = Color.Red;
                                break;

                            case 15:
                                rb_clear15.Checked = true;
                                rb_clear15.BackColor = Color.Red;
                                break;

                            case 14:
                                rb_clear14.Checked = true;
                                rb_clear14.BackColor = Color.Red;
                                break;

                            case 13:
                                rb_clear13.Checked = true;
                                rb_clear13.BackColor = Color.Red;
                                break;

                            // Bit 12 is 0 for 0 through 4095, so any such starting value reddens
                            // this clear button.
                            case 12:
                                rb_clear12.Checked = true;
                                rb_clear12.BackColor = Color.Red;
                                break;

                            case 11:
                                rb_clear11.Checked = true;
                                rb_clear11.BackColor = Color.Red;
                                break;

                            case 10:
                                rb_clear10.Checked = true;
                                rb_clear10.BackColor = Color.Red;
                                break;

                            case 9:
                                rb_clear9.Checked = true;
                                rb_clear9.BackColor = Color.Red;
                                break;

                            // Bit 8 is 0 in 255 (0xFF), where only the low byte is filled.
                            case 8:
                                rb_clear8.Checked = true;
                                rb_clear8.BackColor = Color.Red;
                                break;

                            case 7:
                                rb_clear7.Checked = true;
                                rb_clear7.BackColor = Color.Red;
                                break;

                            case 6:
                                rb_clear6.Checked = true;
                                rb_clear6.BackColor = Color.Red;
                                break;

                            case 5:
                                rb_clear5.Checked = true;
                                rb_clear5.BackColor = Color.Red;
                                break;

                            // Bit 4 is 0 in 15 (0x0F), so that starting value reddens this clear
                            // button while bits 0 to 3 turn green.
                            case 4:
                                rb_clear4.Checked = true;
                                rb_clear4.BackColor = Color.Red;
                                break;

                            case 3:
                                rb_clear3.Checked = true;
                                rb_clear3.BackColor = Color.Red;
                                break;

                            case 2:
                                rb_clear2.Checked = true;
                                rb_clear2.BackColor = Color.Red;
                                break;

                            case 1:
                                rb_clear1.Checked = true;
                                rb_clear1.BackColor = Color.Red;
                                break;

                            // Any even starting value reaches this case.
                            case 0:
                                rb_clear0.Checked = true;
                                rb_clear0.BackColor = Color.Red;
                                break;
                        }
                    }
                }
            }
        }

        // - - - - - - - - - - - - -
        // radiobuttons_Set_CheckedChanged
        // - - - - - - - - - - - - -

        private void radiobuttons_Set_CheckedChanged(object sender, EventArgs e)
        {
            // Every set button's Click is wired here. The sender is the clicked button, and its
            // Tag string holds its bit number, 0 to 31, matching the digits in its group box
            // caption.
            RadioButton rbox = sender as RadioButton;

            // A bit that is already 1 is left alone, so a second click does nothing. The shown
            // value is tested, not Checked: Mono checks the button before Click even with AutoCheck off.
            if (((Convert.ToInt32(text_Decimal.Text) >> Convert.ToInt32(rbox.Tag.ToString())) & 1) == 0)
            {
                // One shifted by the tag is the bit's mask: tag "5" gives 0x20 (32). Tag "31"
                // gives 0x80000000, which is int.MinValue as an Int32.
                int mask = 0x1 << Convert.ToInt32(rbox.Tag.ToString());
                // The current number is parsed back from text_Decimal, not taken from the value
                // field, so the edit builds on what the dialog shows. From 5 (0101), setting bit 1
                // ORs in 2 and gives 7. From 1, setting bit 31 gives -2147483647, shown in hex as
                // 80000001.
                value = Convert.ToInt32(text_Decimal.Text) | mask;
                // Checked is set by hand because AutoCheck is off. This and the value field change
                // before monWindow is asked, so both keep the new state even if the form closes
                // below.
                rbox.Checked = true;

                // need to check that it's ok to setBinaryMask (this need for debugger connectivity check)
                if ((monWindow != null) && (monWindow.setBinaryMask(mask) == false))
                {
                    // A false return from setBinaryMask closes the dialog at once. The text boxes
                    // and the clear partner are not repainted, and cancelled stays true.
                    Close();
                }
                else
                {
                    // Repainted from the new value in the same three formats as updateBoolean. For
                    // 7 the boxes read 7, 00000007 and 29 zeros followed by 111.
                    text_Decimal.Text = value.ToString();
                    text_Decimal.Refresh();
                    text_Hex.Text = value.ToString("X8");
                    text_Hex.Refresh();
                    text_Binary.Text = (Convert.ToString((Int32)value, 2)).PadLeft(32, '0');
                    text_Binary.Refresh();

                    // The clicked set button turns green and repaints at once.
                    rbox.BackColor = Color.Green;
                    rbox.Refresh();

                    // The tag selects which clear button to release. With AutoCheck off nothing
                    // else unchecks it, and if it stayed checked both buttons of the bit would be
                    // lit.
                    switch (Convert.ToInt32(rbox.Tag.ToString()))
                    {
                        // After this case the value is negative and its decimal text starts with a
                        // minus sign. The next click parses that text back with its sign.
                        case 31:
                            rb_clear31.Checked = false;
                            rb_clear31.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 30:
                            rb_clear30.Checked = false;
                            rb_clear30.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 29:
                            rb_clear29.Checked = false;
                            rb_clear29.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 28:
                            rb_clear28.Checked = false;
                            rb_clear28.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        // Tag "27": setting this bit on 0 gives 134217728, shown in hex as
                        // 08000000.
                        case 27:
                            rb_clear27.Checked = false;
                            rb_clear27.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 26:
                            rb_clear26.Checked = false;
                            rb_clear26.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 25:
                            rb_clear25.Checked = false;
                            rb_clear25.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 24:
                            rb_clear24.Checked = false;
                            rb_clear24.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        // Tag "23": the mask is 0x00800000, so setting it on 0 gives 8388608,
                        // shown in hex as 00800000.
                        case 23:
                            rb_clear23.Checked = false;
                            rb_clear23.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 22:
                            rb_clear22.Checked = false;
                            rb_clear22.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 21:
                            rb_clear21.Checked = false;
                            rb_clear21.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 20:
                            rb_clear20.Checked = false;
                            rb_clear20.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 19:
                            rb_clear19.Checked = false;
                            rb_clear19.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 18:
                            rb_clear18.Checked = false;
                            rb_clear18.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 17:
                            rb_clear17.Checked = false;
                            rb_clear17.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        // Tag "16": the mask is 0x10000, so setting it on 0 gives 65536, shown as
                        // 00010000.
                        case 16:
                            rb_clear16.Checked = false;
                            rb_clear16.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 15:
                            rb_clear15.Checked = false;
                            rb_clear15.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 14:
                            rb_clear14.Checked = false;
                            rb_clear14.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 13:
                            rb_clear13.Checked = false;
                            rb_clear13.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        // Tag "12": setting it on 0 gives 4096, shown in hex as 00001000.
                        case 12:
                            rb_clear12.Checked = false;
                            rb_clear12.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 11:
                            rb_clear11.Checked = false;
                            rb_clear11.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 10:
                            rb_clear10.Checked = false;
                            rb_clear10.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 9:
                            rb_clear9.Checked = false;
                            rb_clear9.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        // Tag "8": setting it on 255 gives 511 (0x1FF).
                        case 8:
                            rb_clear8.Checked = false;
                            rb_clear8.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 7:
                            rb_clear7.Checked = false;
                            rb_clear7.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 6:
                            rb_clear6.Checked = false;
                            rb_clear6.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 5:
                            rb_clear5.Checked = false;
                            rb_clear5.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        // Tag "4": setting it on 15 gives 31 (0x1F).
                        case 4:
                            rb_clear4.Checked = false;
                            rb_clear4.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 3:
                            rb_clear3.Checked = false;
                            rb_clear3.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 2:
                            rb_clear2.Checked = false;
                            rb_clear2.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 1:
                            rb_clear1.Checked = false;
                            rb_clear1.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        // Tag "0": setting it turns any even value into the next odd one, so 6
                        // becomes 7.
                        case 0:
                            rb_clear0.Checked = false;
                            rb_clear0.BackColor = System.Drawing.SystemColors.Control;
                            break;
                    }
                }
            }
        }

        // - - - - - - - - - - - - -
        // radiobuttons_Clear_CheckedChanged
        // - - - - - - - - - - - - -

        private void radiobuttons_Clear_CheckedChanged(object sender, EventArgs e)
        {
            // Every clear button's Click is wired here. As in the set handler, the bit number
            // comes from the clicked button's Tag and the current number from text_Decimal.
            RadioButton rbox = sender as RadioButton;

            // Clicking "clear" for a bit that is already 0 has no effect (the shown value is
            // tested, as in the "set" handler).
            if (((Convert.ToInt32(text_Decimal.Text) >> Convert.ToInt32(rbox.Tag.ToString())) & 1) == 1)
            {
                // This is the same mask as in the set handler. Its complement has every bit 1
                // except the chosen one, so for bit 0, ~1 is 0xFFFFFFFE (-2).
                int mask = 0x1 << Convert.ToInt32(rbox.Tag.ToString());
                // ANDing with ~mask drops only the chosen bit: 7 (0111) with bit 0 cleared gives 6
                // (0110). Likewise, -1 with bit 31 cleared gives 2147483647 (7FFFFFFF).
                value = Convert.ToInt32(text_Decimal.Text) & (~mask);
                // Checked by hand before monWindow is consulted, so the button and the value field
                // already hold the cleared state if the form closes below.
                rbox.Checked = true;

                // need to check that it's ok to clearBinaryMask (this need for debugger connectivity check)
                if ((monWindow != null) && (monWindow.clearBinaryMask(mask) == false))
                {
                    // A false return from clearBinaryMask closes the dialog without repainting the
                    // boxes or the set partner.
                    Close();
                }
                else
                {
                    // For 6 the boxes read 6, 00000006 and 29 zeros followed by 110, each
                    // refreshed at once.
                    text_Decimal.Text = value.ToString();
                    text_Decimal.Refresh();
                    text_Hex.Text = value.ToString("X8");
                    text_Hex.Refresh();
                    text_Binary.Text = (Convert.ToString((Int32)value, 2)).PadLeft(32, '0');
                    text_Binary.Refresh();

                    // Red on the clicked clear button, the same marking that updateBoolean gives a
                    // 0 bit.
                    rbox.BackColor = Color.Red;
                    rbox.Refresh();

                    // The tag selects which set button to release. It is unchecked and restored to
                    // Control colour, so only the bit's clear button stays lit.
                    switch (Convert.ToInt32(rbox.Tag.ToString()))
                    {
                        // Clearing bit 31 turns a negative value non-negative, so -2147483647
                        // (80000001) becomes 1.
                        case 31:
                            rb_set31.Checked = false;
                            rb_set31.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 30:
                            rb_set30.Checked = false;
                            rb_set30.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 29:
                            rb_set29.Checked = false;
                            rb_set29.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 28:
                            rb_set28.Checked = false;
                            rb_set28.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        // Clearing bit 27 from 134217728 (08000000) gives 0.
                        case 27:
                            rb_set27.Checked = false;
                            rb_set27.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 26:
                            rb_set26.Checked = false;
                            rb_set26.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 25:
                            rb_set25.Checked = false;
                            rb_set25.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 24:
                            rb_set24.Checked = false;
                            rb_set24.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        // Clearing bit 23 from 8388608 (00800000) gives 0.
                        case 23:
                            rb_set23.Checked = false;
                            rb_set23.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 22:
                            rb_set22.Checked = false;
                            rb_set22.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 21:
                            rb_set21.Checked = false;
                            rb_set21.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 20:
                            rb_set20.Checked = false;
                            rb_set20.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 19:
                            rb_set19.Checked = false;
                            rb_set19.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 18:
                            rb_set18.Checked = false;
                            rb_set18.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 17:
                            rb_set17.Checked = false;
                            rb_set17.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        // Clearing bit 16 from 65537 leaves 1.
                        case 16:
                            rb_set16.Checked = false;
                            rb_set16.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 15:
                            rb_set15.Checked = false;
                            rb_set15.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 14:
                            rb_set14.Checked = false;
                            rb_set14.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 13:
                            rb_set13.Checked = false;
                            rb_set13.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        // Clearing bit 12 from 4097 (0x1001) leaves 1.
                        case 12:
                            rb_set12.Checked = false;
                            rb_set12.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 11:
                            rb_set11.Checked = false;
                            rb_set11.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 10:
                            rb_set10.Checked = false;
                            rb_set10.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 9:
                            rb_set9.Checked = false;
                            rb_set9.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        // Clearing bit 8 from 511 (0x1FF) gives 255.
                        case 8:
                            rb_set8.Checked = false;
                            rb_set8.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 7:
                            rb_set7.Checked = false;
                            rb_set7.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 6:
                            rb_set6.Checked = false;
                            rb_set6.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 5:
                            rb_set5.Checked = false;
                            rb_set5.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        // Clearing bit 4 from 31 (0x1F) gives 15.
                        case 4:
                            rb_set4.Checked = false;
                            rb_set4.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        case 3:
                            rb_set3.Checked = false;
                            rb_set3.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        // Clearing bit 2 from 7 gives 3.
                        case 2:
                            rb_set2.Checked = false;
                            rb_set2.BackColor = System.Drawing.SystemColors.Control;

                            break;
                        case 1:
                            rb_set1.Checked = false;
                            rb_set1.BackColor = System.Drawing.SystemColors.Control;
                            break;

                        // Clearing bit 0 turns an odd value into the even one below it, so 7
                        // becomes 6.
                        case 0:
                            rb_set0.Checked = false;
                            rb_set0.BackColor = System.Drawing.SystemColors.Control;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the dialog as accepted by clearing cancelled, then closes it.
        /// </summary>
        private void btn_Write_Click(object sender, EventArgs e)
        {
            cancelled = false;
            // Closing comes after the flag changes, so code that reacts to the form closing
            // already sees cancelled as false.
            Close();
        }

        /// <summary>
        /// Bound to the Done button, which InitializeComponent also makes the form's CancelButton
        /// with a Cancel DialogResult, so Escape runs this too. It closes without touching
        /// cancelled, which keeps its starting true.
        /// </summary>
        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            // Bit edits were already sent to monWindow as each was clicked. Closing sends nothing
            // more and leaves value as it is.
            Close();
        }
    }
}
