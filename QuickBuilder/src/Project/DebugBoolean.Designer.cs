namespace QuickBuilder.Project
{
    partial class DebugBoolean
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.text_Hex = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rb_clear28 = new System.Windows.Forms.RadioButton();
            this.rb_set28 = new System.Windows.Forms.RadioButton();
            this.rb_clear29 = new System.Windows.Forms.RadioButton();
            this.rb_set29 = new System.Windows.Forms.RadioButton();
            this.rb_clear30 = new System.Windows.Forms.RadioButton();
            this.rb_set30 = new System.Windows.Forms.RadioButton();
            this.rb_clear31 = new System.Windows.Forms.RadioButton();
            this.rb_set31 = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rb_clear24 = new System.Windows.Forms.RadioButton();
            this.rb_set24 = new System.Windows.Forms.RadioButton();
            this.rb_clear25 = new System.Windows.Forms.RadioButton();
            this.rb_set25 = new System.Windows.Forms.RadioButton();
            this.rb_clear26 = new System.Windows.Forms.RadioButton();
            this.rb_set26 = new System.Windows.Forms.RadioButton();
            this.rb_clear27 = new System.Windows.Forms.RadioButton();
            this.rb_set27 = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.rb_clear20 = new System.Windows.Forms.RadioButton();
            this.rb_set20 = new System.Windows.Forms.RadioButton();
            this.rb_clear21 = new System.Windows.Forms.RadioButton();
            this.rb_set21 = new System.Windows.Forms.RadioButton();
            this.rb_clear22 = new System.Windows.Forms.RadioButton();
            this.rb_set22 = new System.Windows.Forms.RadioButton();
            this.rb_clear23 = new System.Windows.Forms.RadioButton();
            this.rb_set23 = new System.Windows.Forms.RadioButton();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.rb_clear16 = new System.Windows.Forms.RadioButton();
            this.rb_set16 = new System.Windows.Forms.RadioButton();
            this.rb_clear17 = new System.Windows.Forms.RadioButton();
            this.rb_set17 = new System.Windows.Forms.RadioButton();
            this.rb_clear18 = new System.Windows.Forms.RadioButton();
            this.rb_set18 = new System.Windows.Forms.RadioButton();
            this.rb_clear19 = new System.Windows.Forms.RadioButton();
            this.rb_set19 = new System.Windows.Forms.RadioButton();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.rb_clear12 = new System.Windows.Forms.RadioButton();
            this.rb_set12 = new System.Windows.Forms.RadioButton();
            this.rb_clear13 = new System.Windows.Forms.RadioButton();
            this.rb_set13 = new System.Windows.Forms.RadioButton();
            this.rb_clear14 = new System.Windows.Forms.RadioButton();
            this.rb_set14 = new System.Windows.Forms.RadioButton();
            this.rb_clear15 = new System.Windows.Forms.RadioButton();
            this.rb_set15 = new System.Windows.Forms.RadioButton();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.rb_clear8 = new System.Windows.Forms.RadioButton();
            this.rb_set8 = new System.Windows.Forms.RadioButton();
            this.rb_clear9 = new System.Windows.Forms.RadioButton();
            this.rb_set9 = new System.Windows.Forms.RadioButton();
            this.rb_clear10 = new System.Windows.Forms.RadioButton();
            this.rb_set10 = new System.Windows.Forms.RadioButton();
            this.rb_clear11 = new System.Windows.Forms.RadioButton();
            this.rb_set11 = new System.Windows.Forms.RadioButton();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.rb_clear4 = new System.Windows.Forms.RadioButton();
            this.rb_set4 = new System.Windows.Forms.RadioButton();
            this.rb_clear5 = new System.Windows.Forms.RadioButton();
            this.rb_set5 = new System.Windows.Forms.RadioButton();
            this.rb_clear6 = new System.Windows.Forms.RadioButton();
            this.rb_set6 = new System.Windows.Forms.RadioButton();
            this.rb_clear7 = new System.Windows.Forms.RadioButton();
            this.rb_set7 = new System.Windows.Forms.RadioButton();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.rb_clear0 = new System.Windows.Forms.RadioButton();
            this.rb_set0 = new System.Windows.Forms.RadioButton();
            this.rb_clear1 = new System.Windows.Forms.RadioButton();
            this.rb_set1 = new System.Windows.Forms.RadioButton();
            this.rb_clear2 = new System.Windows.Forms.RadioButton();
            this.rb_set2 = new System.Windows.Forms.RadioButton();
            this.rb_clear3 = new System.Windows.Forms.RadioButton();
            this.rb_set3 = new System.Windows.Forms.RadioButton();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.text_Decimal = new System.Windows.Forms.TextBox();
            this.text_Binary = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.SuspendLayout();
            // 
            // text_Hex
            // 
            this.text_Hex.Location = new System.Drawing.Point(85, 24);
            this.text_Hex.Name = "text_Hex";
            this.text_Hex.ReadOnly = true;
            this.text_Hex.Size = new System.Drawing.Size(126, 20);
            this.text_Hex.TabIndex = 0;
            this.text_Hex.Text = "0";
            this.text_Hex.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(39, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(26, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Hex";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(40, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(36, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Binary";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rb_clear28);
            this.groupBox1.Controls.Add(this.rb_set28);
            this.groupBox1.Controls.Add(this.rb_clear29);
            this.groupBox1.Controls.Add(this.rb_set29);
            this.groupBox1.Controls.Add(this.rb_clear30);
            this.groupBox1.Controls.Add(this.rb_set30);
            this.groupBox1.Controls.Add(this.rb_clear31);
            this.groupBox1.Controls.Add(this.rb_set31);
            this.groupBox1.Location = new System.Drawing.Point(86, 84);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(91, 64);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "31  30   29  28";
            // 
            // rb_clear28
            // 
            this.rb_clear28.AutoCheck = false;
            this.rb_clear28.AutoSize = true;
            this.rb_clear28.ForeColor = System.Drawing.Color.Red;
            this.rb_clear28.Location = new System.Drawing.Point(69, 38);
            this.rb_clear28.Name = "rb_clear28";
            this.rb_clear28.Size = new System.Drawing.Size(14, 13);
            this.rb_clear28.TabIndex = 4;
            this.rb_clear28.TabStop = true;
            this.rb_clear28.Tag = "28";
            this.rb_clear28.UseVisualStyleBackColor = true;
            this.rb_clear28.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set28
            // 
            this.rb_set28.AutoCheck = false;
            this.rb_set28.AutoSize = true;
            this.rb_set28.ForeColor = System.Drawing.Color.Green;
            this.rb_set28.Location = new System.Drawing.Point(69, 19);
            this.rb_set28.Name = "rb_set28";
            this.rb_set28.Size = new System.Drawing.Size(14, 13);
            this.rb_set28.TabIndex = 8;
            this.rb_set28.TabStop = true;
            this.rb_set28.Tag = "28";
            this.rb_set28.UseVisualStyleBackColor = true;
            this.rb_set28.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear29
            // 
            this.rb_clear29.AutoCheck = false;
            this.rb_clear29.AutoSize = true;
            this.rb_clear29.ForeColor = System.Drawing.Color.Red;
            this.rb_clear29.Location = new System.Drawing.Point(48, 38);
            this.rb_clear29.Name = "rb_clear29";
            this.rb_clear29.Size = new System.Drawing.Size(14, 13);
            this.rb_clear29.TabIndex = 7;
            this.rb_clear29.TabStop = true;
            this.rb_clear29.Tag = "29";
            this.rb_clear29.UseVisualStyleBackColor = true;
            this.rb_clear29.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set29
            // 
            this.rb_set29.AutoCheck = false;
            this.rb_set29.AutoSize = true;
            this.rb_set29.ForeColor = System.Drawing.Color.Green;
            this.rb_set29.Location = new System.Drawing.Point(48, 19);
            this.rb_set29.Name = "rb_set29";
            this.rb_set29.Size = new System.Drawing.Size(14, 13);
            this.rb_set29.TabIndex = 6;
            this.rb_set29.TabStop = true;
            this.rb_set29.Tag = "29";
            this.rb_set29.UseVisualStyleBackColor = true;
            this.rb_set29.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear30
            // 
            this.rb_clear30.AutoCheck = false;
            this.rb_clear30.AutoSize = true;
            this.rb_clear30.ForeColor = System.Drawing.Color.Red;
            this.rb_clear30.Location = new System.Drawing.Point(27, 38);
            this.rb_clear30.Name = "rb_clear30";
            this.rb_clear30.Size = new System.Drawing.Size(14, 13);
            this.rb_clear30.TabIndex = 5;
            this.rb_clear30.TabStop = true;
            this.rb_clear30.Tag = "30";
            this.rb_clear30.UseVisualStyleBackColor = true;
            this.rb_clear30.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set30
            // 
            this.rb_set30.AutoCheck = false;
            this.rb_set30.AutoSize = true;
            this.rb_set30.ForeColor = System.Drawing.Color.Green;
            this.rb_set30.Location = new System.Drawing.Point(27, 19);
            this.rb_set30.Name = "rb_set30";
            this.rb_set30.Size = new System.Drawing.Size(14, 13);
            this.rb_set30.TabIndex = 4;
            this.rb_set30.TabStop = true;
            this.rb_set30.Tag = "30";
            this.rb_set30.UseVisualStyleBackColor = true;
            this.rb_set30.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear31
            // 
            this.rb_clear31.AutoCheck = false;
            this.rb_clear31.AutoSize = true;
            this.rb_clear31.ForeColor = System.Drawing.Color.Red;
            this.rb_clear31.Location = new System.Drawing.Point(6, 38);
            this.rb_clear31.Name = "rb_clear31";
            this.rb_clear31.Size = new System.Drawing.Size(14, 13);
            this.rb_clear31.TabIndex = 3;
            this.rb_clear31.TabStop = true;
            this.rb_clear31.Tag = "31";
            this.rb_clear31.UseVisualStyleBackColor = true;
            this.rb_clear31.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set31
            // 
            this.rb_set31.AutoCheck = false;
            this.rb_set31.AutoSize = true;
            this.rb_set31.BackColor = System.Drawing.SystemColors.Control;
            this.rb_set31.ForeColor = System.Drawing.Color.Green;
            this.rb_set31.Location = new System.Drawing.Point(6, 19);
            this.rb_set31.Name = "rb_set31";
            this.rb_set31.Size = new System.Drawing.Size(14, 13);
            this.rb_set31.TabIndex = 2;
            this.rb_set31.TabStop = true;
            this.rb_set31.Tag = "31";
            this.rb_set31.UseVisualStyleBackColor = false;
            this.rb_set31.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(40, 103);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(23, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Set";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(40, 122);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(31, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "Clear";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rb_clear24);
            this.groupBox2.Controls.Add(this.rb_set24);
            this.groupBox2.Controls.Add(this.rb_clear25);
            this.groupBox2.Controls.Add(this.rb_set25);
            this.groupBox2.Controls.Add(this.rb_clear26);
            this.groupBox2.Controls.Add(this.rb_set26);
            this.groupBox2.Controls.Add(this.rb_clear27);
            this.groupBox2.Controls.Add(this.rb_set27);
            this.groupBox2.Location = new System.Drawing.Point(177, 84);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(91, 64);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "27  26   25  24";
            // 
            // rb_clear24
            // 
            this.rb_clear24.AutoCheck = false;
            this.rb_clear24.AutoSize = true;
            this.rb_clear24.ForeColor = System.Drawing.Color.Red;
            this.rb_clear24.Location = new System.Drawing.Point(69, 38);
            this.rb_clear24.Name = "rb_clear24";
            this.rb_clear24.Size = new System.Drawing.Size(14, 13);
            this.rb_clear24.TabIndex = 4;
            this.rb_clear24.TabStop = true;
            this.rb_clear24.Tag = "24";
            this.rb_clear24.UseVisualStyleBackColor = true;
            this.rb_clear24.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set24
            // 
            this.rb_set24.AutoCheck = false;
            this.rb_set24.AutoSize = true;
            this.rb_set24.ForeColor = System.Drawing.Color.Green;
            this.rb_set24.Location = new System.Drawing.Point(69, 19);
            this.rb_set24.Name = "rb_set24";
            this.rb_set24.Size = new System.Drawing.Size(14, 13);
            this.rb_set24.TabIndex = 8;
            this.rb_set24.TabStop = true;
            this.rb_set24.Tag = "24";
            this.rb_set24.UseVisualStyleBackColor = true;
            this.rb_set24.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear25
            // 
            this.rb_clear25.AutoCheck = false;
            this.rb_clear25.AutoSize = true;
            this.rb_clear25.ForeColor = System.Drawing.Color.Red;
            this.rb_clear25.Location = new System.Drawing.Point(48, 38);
            this.rb_clear25.Name = "rb_clear25";
            this.rb_clear25.Size = new System.Drawing.Size(14, 13);
            this.rb_clear25.TabIndex = 7;
            this.rb_clear25.TabStop = true;
            this.rb_clear25.Tag = "25";
            this.rb_clear25.UseVisualStyleBackColor = true;
            this.rb_clear25.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set25
            // 
            this.rb_set25.AutoCheck = false;
            this.rb_set25.AutoSize = true;
            this.rb_set25.ForeColor = System.Drawing.Color.Green;
            this.rb_set25.Location = new System.Drawing.Point(48, 19);
            this.rb_set25.Name = "rb_set25";
            this.rb_set25.Size = new System.Drawing.Size(14, 13);
            this.rb_set25.TabIndex = 6;
            this.rb_set25.TabStop = true;
            this.rb_set25.Tag = "25";
            this.rb_set25.UseVisualStyleBackColor = true;
            this.rb_set25.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear26
            // 
            this.rb_clear26.AutoCheck = false;
            this.rb_clear26.AutoSize = true;
            this.rb_clear26.ForeColor = System.Drawing.Color.Red;
            this.rb_clear26.Location = new System.Drawing.Point(27, 38);
            this.rb_clear26.Name = "rb_clear26";
            this.rb_clear26.Size = new System.Drawing.Size(14, 13);
            this.rb_clear26.TabIndex = 5;
            this.rb_clear26.TabStop = true;
            this.rb_clear26.Tag = "26";
            this.rb_clear26.UseVisualStyleBackColor = true;
            this.rb_clear26.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set26
            // 
            this.rb_set26.AutoCheck = false;
            this.rb_set26.AutoSize = true;
            this.rb_set26.ForeColor = System.Drawing.Color.Green;
            this.rb_set26.Location = new System.Drawing.Point(27, 19);
            this.rb_set26.Name = "rb_set26";
            this.rb_set26.Size = new System.Drawing.Size(14, 13);
            this.rb_set26.TabIndex = 4;
            this.rb_set26.TabStop = true;
            this.rb_set26.Tag = "26";
            this.rb_set26.UseVisualStyleBackColor = true;
            this.rb_set26.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear27
            // 
            this.rb_clear27.AutoCheck = false;
            this.rb_clear27.AutoSize = true;
            this.rb_clear27.ForeColor = System.Drawing.Color.Red;
            this.rb_clear27.Location = new System.Drawing.Point(6, 38);
            this.rb_clear27.Name = "rb_clear27";
            this.rb_clear27.Size = new System.Drawing.Size(14, 13);
            this.rb_clear27.TabIndex = 3;
            this.rb_clear27.TabStop = true;
            this.rb_clear27.Tag = "27";
            this.rb_clear27.UseVisualStyleBackColor = true;
            this.rb_clear27.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set27
            // 
            this.rb_set27.AutoCheck = false;
            this.rb_set27.AutoSize = true;
            this.rb_set27.ForeColor = System.Drawing.Color.Green;
            this.rb_set27.Location = new System.Drawing.Point(6, 19);
            this.rb_set27.Name = "rb_set27";
            this.rb_set27.Size = new System.Drawing.Size(14, 13);
            this.rb_set27.TabIndex = 2;
            this.rb_set27.TabStop = true;
            this.rb_set27.Tag = "27";
            this.rb_set27.UseVisualStyleBackColor = true;
            this.rb_set27.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.rb_clear20);
            this.groupBox3.Controls.Add(this.rb_set20);
            this.groupBox3.Controls.Add(this.rb_clear21);
            this.groupBox3.Controls.Add(this.rb_set21);
            this.groupBox3.Controls.Add(this.rb_clear22);
            this.groupBox3.Controls.Add(this.rb_set22);
            this.groupBox3.Controls.Add(this.rb_clear23);
            this.groupBox3.Controls.Add(this.rb_set23);
            this.groupBox3.Location = new System.Drawing.Point(268, 84);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(91, 64);
            this.groupBox3.TabIndex = 7;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "23  22   21  20";
            // 
            // rb_clear20
            // 
            this.rb_clear20.AutoCheck = false;
            this.rb_clear20.AutoSize = true;
            this.rb_clear20.ForeColor = System.Drawing.Color.Red;
            this.rb_clear20.Location = new System.Drawing.Point(69, 38);
            this.rb_clear20.Name = "rb_clear20";
            this.rb_clear20.Size = new System.Drawing.Size(14, 13);
            this.rb_clear20.TabIndex = 4;
            this.rb_clear20.TabStop = true;
            this.rb_clear20.Tag = "20";
            this.rb_clear20.UseVisualStyleBackColor = true;
            this.rb_clear20.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set20
            // 
            this.rb_set20.AutoCheck = false;
            this.rb_set20.AutoSize = true;
            this.rb_set20.ForeColor = System.Drawing.Color.Green;
            this.rb_set20.Location = new System.Drawing.Point(69, 19);
            this.rb_set20.Name = "rb_set20";
            this.rb_set20.Size = new System.Drawing.Size(14, 13);
            this.rb_set20.TabIndex = 8;
            this.rb_set20.TabStop = true;
            this.rb_set20.Tag = "20";
            this.rb_set20.UseVisualStyleBackColor = true;
            this.rb_set20.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear21
            // 
            this.rb_clear21.AutoCheck = false;
            this.rb_clear21.AutoSize = true;
            this.rb_clear21.ForeColor = System.Drawing.Color.Red;
            this.rb_clear21.Location = new System.Drawing.Point(48, 38);
            this.rb_clear21.Name = "rb_clear21";
            this.rb_clear21.Size = new System.Drawing.Size(14, 13);
            this.rb_clear21.TabIndex = 7;
            this.rb_clear21.TabStop = true;
            this.rb_clear21.Tag = "21";
            this.rb_clear21.UseVisualStyleBackColor = true;
            this.rb_clear21.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set21
            // 
            this.rb_set21.AutoCheck = false;
            this.rb_set21.AutoSize = true;
            this.rb_set21.ForeColor = System.Drawing.Color.Green;
            this.rb_set21.Location = new System.Drawing.Point(48, 19);
            this.rb_set21.Name = "rb_set21";
            this.rb_set21.Size = new System.Drawing.Size(14, 13);
            this.rb_set21.TabIndex = 6;
            this.rb_set21.TabStop = true;
            this.rb_set21.Tag = "21";
            this.rb_set21.UseVisualStyleBackColor = true;
            this.rb_set21.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear22
            // 
            this.rb_clear22.AutoCheck = false;
            this.rb_clear22.AutoSize = true;
            this.rb_clear22.ForeColor = System.Drawing.Color.Red;
            this.rb_clear22.Location = new System.Drawing.Point(27, 38);
            this.rb_clear22.Name = "rb_clear22";
            this.rb_clear22.Size = new System.Drawing.Size(14, 13);
            this.rb_clear22.TabIndex = 5;
            this.rb_clear22.TabStop = true;
            this.rb_clear22.Tag = "22";
            this.rb_clear22.UseVisualStyleBackColor = true;
            this.rb_clear22.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set22
            // 
            this.rb_set22.AutoCheck = false;
            this.rb_set22.AutoSize = true;
            this.rb_set22.ForeColor = System.Drawing.Color.Green;
            this.rb_set22.Location = new System.Drawing.Point(27, 19);
            this.rb_set22.Name = "rb_set22";
            this.rb_set22.Size = new System.Drawing.Size(14, 13);
            this.rb_set22.TabIndex = 4;
            this.rb_set22.TabStop = true;
            this.rb_set22.Tag = "22";
            this.rb_set22.UseVisualStyleBackColor = true;
            this.rb_set22.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear23
            // 
            this.rb_clear23.AutoCheck = false;
            this.rb_clear23.AutoSize = true;
            this.rb_clear23.ForeColor = System.Drawing.Color.Red;
            this.rb_clear23.Location = new System.Drawing.Point(6, 38);
            this.rb_clear23.Name = "rb_clear23";
            this.rb_clear23.Size = new System.Drawing.Size(14, 13);
            this.rb_clear23.TabIndex = 3;
            this.rb_clear23.TabStop = true;
            this.rb_clear23.Tag = "23";
            this.rb_clear23.UseVisualStyleBackColor = true;
            this.rb_clear23.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set23
            // 
            this.rb_set23.AutoCheck = false;
            this.rb_set23.AutoSize = true;
            this.rb_set23.ForeColor = System.Drawing.Color.Green;
            this.rb_set23.Location = new System.Drawing.Point(6, 19);
            this.rb_set23.Name = "rb_set23";
            this.rb_set23.Size = new System.Drawing.Size(14, 13);
            this.rb_set23.TabIndex = 2;
            this.rb_set23.TabStop = true;
            this.rb_set23.Tag = "23";
            this.rb_set23.UseVisualStyleBackColor = true;
            this.rb_set23.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.rb_clear16);
            this.groupBox4.Controls.Add(this.rb_set16);
            this.groupBox4.Controls.Add(this.rb_clear17);
            this.groupBox4.Controls.Add(this.rb_set17);
            this.groupBox4.Controls.Add(this.rb_clear18);
            this.groupBox4.Controls.Add(this.rb_set18);
            this.groupBox4.Controls.Add(this.rb_clear19);
            this.groupBox4.Controls.Add(this.rb_set19);
            this.groupBox4.Location = new System.Drawing.Point(359, 84);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(91, 64);
            this.groupBox4.TabIndex = 8;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "19  18   17  16";
            // 
            // rb_clear16
            // 
            this.rb_clear16.AutoCheck = false;
            this.rb_clear16.AutoSize = true;
            this.rb_clear16.ForeColor = System.Drawing.Color.Red;
            this.rb_clear16.Location = new System.Drawing.Point(69, 38);
            this.rb_clear16.Name = "rb_clear16";
            this.rb_clear16.Size = new System.Drawing.Size(14, 13);
            this.rb_clear16.TabIndex = 4;
            this.rb_clear16.TabStop = true;
            this.rb_clear16.Tag = "16";
            this.rb_clear16.UseVisualStyleBackColor = true;
            this.rb_clear16.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set16
            // 
            this.rb_set16.AutoCheck = false;
            this.rb_set16.AutoSize = true;
            this.rb_set16.ForeColor = System.Drawing.Color.Green;
            this.rb_set16.Location = new System.Drawing.Point(69, 19);
            this.rb_set16.Name = "rb_set16";
            this.rb_set16.Size = new System.Drawing.Size(14, 13);
            this.rb_set16.TabIndex = 8;
            this.rb_set16.TabStop = true;
            this.rb_set16.Tag = "16";
            this.rb_set16.UseVisualStyleBackColor = true;
            this.rb_set16.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear17
            // 
            this.rb_clear17.AutoCheck = false;
            this.rb_clear17.AutoSize = true;
            this.rb_clear17.ForeColor = System.Drawing.Color.Red;
            this.rb_clear17.Location = new System.Drawing.Point(48, 38);
            this.rb_clear17.Name = "rb_clear17";
            this.rb_clear17.Size = new System.Drawing.Size(14, 13);
            this.rb_clear17.TabIndex = 7;
            this.rb_clear17.TabStop = true;
            this.rb_clear17.Tag = "17";
            this.rb_clear17.UseVisualStyleBackColor = true;
            this.rb_clear17.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set17
            // 
            this.rb_set17.AutoCheck = false;
            this.rb_set17.AutoSize = true;
            this.rb_set17.ForeColor = System.Drawing.Color.Green;
            this.rb_set17.Location = new System.Drawing.Point(48, 19);
            this.rb_set17.Name = "rb_set17";
            this.rb_set17.Size = new System.Drawing.Size(14, 13);
            this.rb_set17.TabIndex = 6;
            this.rb_set17.TabStop = true;
            this.rb_set17.Tag = "17";
            this.rb_set17.UseVisualStyleBackColor = true;
            this.rb_set17.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear18
            // 
            this.rb_clear18.AutoCheck = false;
            this.rb_clear18.AutoSize = true;
            this.rb_clear18.ForeColor = System.Drawing.Color.Red;
            this.rb_clear18.Location = new System.Drawing.Point(27, 38);
            this.rb_clear18.Name = "rb_clear18";
            this.rb_clear18.Size = new System.Drawing.Size(14, 13);
            this.rb_clear18.TabIndex = 5;
            this.rb_clear18.TabStop = true;
            this.rb_clear18.Tag = "18";
            this.rb_clear18.UseVisualStyleBackColor = true;
            this.rb_clear18.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set18
            // 
            this.rb_set18.AutoCheck = false;
            this.rb_set18.AutoSize = true;
            this.rb_set18.ForeColor = System.Drawing.Color.Green;
            this.rb_set18.Location = new System.Drawing.Point(27, 19);
            this.rb_set18.Name = "rb_set18";
            this.rb_set18.Size = new System.Drawing.Size(14, 13);
            this.rb_set18.TabIndex = 4;
            this.rb_set18.TabStop = true;
            this.rb_set18.Tag = "18";
            this.rb_set18.UseVisualStyleBackColor = true;
            this.rb_set18.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear19
            // 
            this.rb_clear19.AutoCheck = false;
            this.rb_clear19.AutoSize = true;
            this.rb_clear19.ForeColor = System.Drawing.Color.Red;
            this.rb_clear19.Location = new System.Drawing.Point(6, 38);
            this.rb_clear19.Name = "rb_clear19";
            this.rb_clear19.Size = new System.Drawing.Size(14, 13);
            this.rb_clear19.TabIndex = 3;
            this.rb_clear19.TabStop = true;
            this.rb_clear19.Tag = "19";
            this.rb_clear19.UseVisualStyleBackColor = true;
            this.rb_clear19.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set19
            // 
            this.rb_set19.AutoCheck = false;
            this.rb_set19.AutoSize = true;
            this.rb_set19.ForeColor = System.Drawing.Color.Green;
            this.rb_set19.Location = new System.Drawing.Point(6, 19);
            this.rb_set19.Name = "rb_set19";
            this.rb_set19.Size = new System.Drawing.Size(14, 13);
            this.rb_set19.TabIndex = 2;
            this.rb_set19.TabStop = true;
            this.rb_set19.Tag = "19";
            this.rb_set19.UseVisualStyleBackColor = true;
            this.rb_set19.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.rb_clear12);
            this.groupBox5.Controls.Add(this.rb_set12);
            this.groupBox5.Controls.Add(this.rb_clear13);
            this.groupBox5.Controls.Add(this.rb_set13);
            this.groupBox5.Controls.Add(this.rb_clear14);
            this.groupBox5.Controls.Add(this.rb_set14);
            this.groupBox5.Controls.Add(this.rb_clear15);
            this.groupBox5.Controls.Add(this.rb_set15);
            this.groupBox5.Location = new System.Drawing.Point(450, 84);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(91, 64);
            this.groupBox5.TabIndex = 9;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "15  14   13  12";
            // 
            // rb_clear12
            // 
            this.rb_clear12.AutoCheck = false;
            this.rb_clear12.AutoSize = true;
            this.rb_clear12.ForeColor = System.Drawing.Color.Red;
            this.rb_clear12.Location = new System.Drawing.Point(69, 38);
            this.rb_clear12.Name = "rb_clear12";
            this.rb_clear12.Size = new System.Drawing.Size(14, 13);
            this.rb_clear12.TabIndex = 4;
            this.rb_clear12.TabStop = true;
            this.rb_clear12.Tag = "12";
            this.rb_clear12.UseVisualStyleBackColor = true;
            this.rb_clear12.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set12
            // 
            this.rb_set12.AutoCheck = false;
            this.rb_set12.AutoSize = true;
            this.rb_set12.ForeColor = System.Drawing.Color.Green;
            this.rb_set12.Location = new System.Drawing.Point(69, 19);
            this.rb_set12.Name = "rb_set12";
            this.rb_set12.Size = new System.Drawing.Size(14, 13);
            this.rb_set12.TabIndex = 8;
            this.rb_set12.TabStop = true;
            this.rb_set12.Tag = "12";
            this.rb_set12.UseVisualStyleBackColor = true;
            this.rb_set12.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear13
            // 
            this.rb_clear13.AutoCheck = false;
            this.rb_clear13.AutoSize = true;
            this.rb_clear13.ForeColor = System.Drawing.Color.Red;
            this.rb_clear13.Location = new System.Drawing.Point(48, 38);
            this.rb_clear13.Name = "rb_clear13";
            this.rb_clear13.Size = new System.Drawing.Size(14, 13);
            this.rb_clear13.TabIndex = 7;
            this.rb_clear13.TabStop = true;
            this.rb_clear13.Tag = "13";
            this.rb_clear13.UseVisualStyleBackColor = true;
            this.rb_clear13.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set13
            // 
            this.rb_set13.AutoCheck = false;
            this.rb_set13.AutoSize = true;
            this.rb_set13.ForeColor = System.Drawing.Color.Green;
            this.rb_set13.Location = new System.Drawing.Point(48, 19);
            this.rb_set13.Name = "rb_set13";
            this.rb_set13.Size = new System.Drawing.Size(14, 13);
            this.rb_set13.TabIndex = 6;
            this.rb_set13.TabStop = true;
            this.rb_set13.Tag = "13";
            this.rb_set13.UseVisualStyleBackColor = true;
            this.rb_set13.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear14
            // 
            this.rb_clear14.AutoCheck = false;
            this.rb_clear14.AutoSize = true;
            this.rb_clear14.ForeColor = System.Drawing.Color.Red;
            this.rb_clear14.Location = new System.Drawing.Point(27, 38);
            this.rb_clear14.Name = "rb_clear14";
            this.rb_clear14.Size = new System.Drawing.Size(14, 13);
            this.rb_clear14.TabIndex = 5;
            this.rb_clear14.TabStop = true;
            this.rb_clear14.Tag = "14";
            this.rb_clear14.UseVisualStyleBackColor = true;
            this.rb_clear14.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set14
            // 
            this.rb_set14.AutoCheck = false;
            this.rb_set14.AutoSize = true;
            this.rb_set14.ForeColor = System.Drawing.Color.Green;
            this.rb_set14.Location = new System.Drawing.Point(27, 19);
            this.rb_set14.Name = "rb_set14";
            this.rb_set14.Size = new System.Drawing.Size(14, 13);
            this.rb_set14.TabIndex = 4;
            this.rb_set14.TabStop = true;
            this.rb_set14.Tag = "14";
            this.rb_set14.UseVisualStyleBackColor = true;
            this.rb_set14.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear15
            // 
            this.rb_clear15.AutoCheck = false;
            this.rb_clear15.AutoSize = true;
            this.rb_clear15.ForeColor = System.Drawing.Color.Red;
            this.rb_clear15.Location = new System.Drawing.Point(6, 38);
            this.rb_clear15.Name = "rb_clear15";
            this.rb_clear15.Size = new System.Drawing.Size(14, 13);
            this.rb_clear15.TabIndex = 3;
            this.rb_clear15.TabStop = true;
            this.rb_clear15.Tag = "15";
            this.rb_clear15.UseVisualStyleBackColor = true;
            this.rb_clear15.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set15
            // 
            this.rb_set15.AutoCheck = false;
            this.rb_set15.AutoSize = true;
            this.rb_set15.ForeColor = System.Drawing.Color.Green;
            this.rb_set15.Location = new System.Drawing.Point(6, 19);
            this.rb_set15.Name = "rb_set15";
            this.rb_set15.Size = new System.Drawing.Size(14, 13);
            this.rb_set15.TabIndex = 2;
            this.rb_set15.TabStop = true;
            this.rb_set15.Tag = "15";
            this.rb_set15.UseVisualStyleBackColor = true;
            this.rb_set15.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.rb_clear8);
            this.groupBox6.Controls.Add(this.rb_set8);
            this.groupBox6.Controls.Add(this.rb_clear9);
            this.groupBox6.Controls.Add(this.rb_set9);
            this.groupBox6.Controls.Add(this.rb_clear10);
            this.groupBox6.Controls.Add(this.rb_set10);
            this.groupBox6.Controls.Add(this.rb_clear11);
            this.groupBox6.Controls.Add(this.rb_set11);
            this.groupBox6.Location = new System.Drawing.Point(541, 84);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(91, 64);
            this.groupBox6.TabIndex = 10;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "11  10    9     8";
            // 
            // rb_clear8
            // 
            this.rb_clear8.AutoCheck = false;
            this.rb_clear8.AutoSize = true;
            this.rb_clear8.ForeColor = System.Drawing.Color.Red;
            this.rb_clear8.Location = new System.Drawing.Point(69, 38);
            this.rb_clear8.Name = "rb_clear8";
            this.rb_clear8.Size = new System.Drawing.Size(14, 13);
            this.rb_clear8.TabIndex = 4;
            this.rb_clear8.TabStop = true;
            this.rb_clear8.Tag = "8";
            this.rb_clear8.UseVisualStyleBackColor = true;
            this.rb_clear8.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set8
            // 
            this.rb_set8.AutoCheck = false;
            this.rb_set8.AutoSize = true;
            this.rb_set8.ForeColor = System.Drawing.Color.Green;
            this.rb_set8.Location = new System.Drawing.Point(69, 19);
            this.rb_set8.Name = "rb_set8";
            this.rb_set8.Size = new System.Drawing.Size(14, 13);
            this.rb_set8.TabIndex = 8;
            this.rb_set8.TabStop = true;
            this.rb_set8.Tag = "8";
            this.rb_set8.UseVisualStyleBackColor = true;
            this.rb_set8.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear9
            // 
            this.rb_clear9.AutoCheck = false;
            this.rb_clear9.AutoSize = true;
            this.rb_clear9.ForeColor = System.Drawing.Color.Red;
            this.rb_clear9.Location = new System.Drawing.Point(48, 38);
            this.rb_clear9.Name = "rb_clear9";
            this.rb_clear9.Size = new System.Drawing.Size(14, 13);
            this.rb_clear9.TabIndex = 7;
            this.rb_clear9.TabStop = true;
            this.rb_clear9.Tag = "9";
            this.rb_clear9.UseVisualStyleBackColor = true;
            this.rb_clear9.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set9
            // 
            this.rb_set9.AutoCheck = false;
            this.rb_set9.AutoSize = true;
            this.rb_set9.ForeColor = System.Drawing.Color.Green;
            this.rb_set9.Location = new System.Drawing.Point(48, 19);
            this.rb_set9.Name = "rb_set9";
            this.rb_set9.Size = new System.Drawing.Size(14, 13);
            this.rb_set9.TabIndex = 6;
            this.rb_set9.TabStop = true;
            this.rb_set9.Tag = "9";
            this.rb_set9.UseVisualStyleBackColor = true;
            this.rb_set9.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear10
            // 
            this.rb_clear10.AutoCheck = false;
            this.rb_clear10.AutoSize = true;
            this.rb_clear10.ForeColor = System.Drawing.Color.Red;
            this.rb_clear10.Location = new System.Drawing.Point(27, 38);
            this.rb_clear10.Name = "rb_clear10";
            this.rb_clear10.Size = new System.Drawing.Size(14, 13);
            this.rb_clear10.TabIndex = 5;
            this.rb_clear10.TabStop = true;
            this.rb_clear10.Tag = "10";
            this.rb_clear10.UseVisualStyleBackColor = true;
            this.rb_clear10.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set10
            // 
            this.rb_set10.AutoCheck = false;
            this.rb_set10.AutoSize = true;
            this.rb_set10.ForeColor = System.Drawing.Color.Green;
            this.rb_set10.Location = new System.Drawing.Point(27, 19);
            this.rb_set10.Name = "rb_set10";
            this.rb_set10.Size = new System.Drawing.Size(14, 13);
            this.rb_set10.TabIndex = 4;
            this.rb_set10.TabStop = true;
            this.rb_set10.Tag = "10";
            this.rb_set10.UseVisualStyleBackColor = true;
            this.rb_set10.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear11
            // 
            this.rb_clear11.AutoCheck = false;
            this.rb_clear11.AutoSize = true;
            this.rb_clear11.ForeColor = System.Drawing.Color.Red;
            this.rb_clear11.Location = new System.Drawing.Point(6, 38);
            this.rb_clear11.Name = "rb_clear11";
            this.rb_clear11.Size = new System.Drawing.Size(14, 13);
            this.rb_clear11.TabIndex = 3;
            this.rb_clear11.TabStop = true;
            this.rb_clear11.Tag = "11";
            this.rb_clear11.UseVisualStyleBackColor = true;
            this.rb_clear11.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set11
            // 
            this.rb_set11.AutoCheck = false;
            this.rb_set11.AutoSize = true;
            this.rb_set11.ForeColor = System.Drawing.Color.Green;
            this.rb_set11.Location = new System.Drawing.Point(6, 19);
            this.rb_set11.Name = "rb_set11";
            this.rb_set11.Size = new System.Drawing.Size(14, 13);
            this.rb_set11.TabIndex = 2;
            this.rb_set11.TabStop = true;
            this.rb_set11.Tag = "11";
            this.rb_set11.UseVisualStyleBackColor = true;
            this.rb_set11.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.rb_clear4);
            this.groupBox7.Controls.Add(this.rb_set4);
            this.groupBox7.Controls.Add(this.rb_clear5);
            this.groupBox7.Controls.Add(this.rb_set5);
            this.groupBox7.Controls.Add(this.rb_clear6);
            this.groupBox7.Controls.Add(this.rb_set6);
            this.groupBox7.Controls.Add(this.rb_clear7);
            this.groupBox7.Controls.Add(this.rb_set7);
            this.groupBox7.Location = new System.Drawing.Point(632, 84);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(91, 64);
            this.groupBox7.TabIndex = 11;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "7     6     5     4";
            // 
            // rb_clear4
            // 
            this.rb_clear4.AutoCheck = false;
            this.rb_clear4.AutoSize = true;
            this.rb_clear4.ForeColor = System.Drawing.Color.Red;
            this.rb_clear4.Location = new System.Drawing.Point(69, 38);
            this.rb_clear4.Name = "rb_clear4";
            this.rb_clear4.Size = new System.Drawing.Size(14, 13);
            this.rb_clear4.TabIndex = 4;
            this.rb_clear4.TabStop = true;
            this.rb_clear4.Tag = "4";
            this.rb_clear4.UseVisualStyleBackColor = true;
            this.rb_clear4.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set4
            // 
            this.rb_set4.AutoCheck = false;
            this.rb_set4.AutoSize = true;
            this.rb_set4.ForeColor = System.Drawing.Color.Green;
            this.rb_set4.Location = new System.Drawing.Point(69, 19);
            this.rb_set4.Name = "rb_set4";
            this.rb_set4.Size = new System.Drawing.Size(14, 13);
            this.rb_set4.TabIndex = 8;
            this.rb_set4.TabStop = true;
            this.rb_set4.Tag = "4";
            this.rb_set4.UseVisualStyleBackColor = true;
            this.rb_set4.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear5
            // 
            this.rb_clear5.AutoCheck = false;
            this.rb_clear5.AutoSize = true;
            this.rb_clear5.ForeColor = System.Drawing.Color.Red;
            this.rb_clear5.Location = new System.Drawing.Point(48, 38);
            this.rb_clear5.Name = "rb_clear5";
            this.rb_clear5.Size = new System.Drawing.Size(14, 13);
            this.rb_clear5.TabIndex = 7;
            this.rb_clear5.TabStop = true;
            this.rb_clear5.Tag = "5";
            this.rb_clear5.UseVisualStyleBackColor = true;
            this.rb_clear5.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set5
            // 
            this.rb_set5.AutoCheck = false;
            this.rb_set5.AutoSize = true;
            this.rb_set5.ForeColor = System.Drawing.Color.Green;
            this.rb_set5.Location = new System.Drawing.Point(48, 19);
            this.rb_set5.Name = "rb_set5";
            this.rb_set5.Size = new System.Drawing.Size(14, 13);
            this.rb_set5.TabIndex = 6;
            this.rb_set5.TabStop = true;
            this.rb_set5.Tag = "5";
            this.rb_set5.UseVisualStyleBackColor = true;
            this.rb_set5.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear6
            // 
            this.rb_clear6.AutoCheck = false;
            this.rb_clear6.AutoSize = true;
            this.rb_clear6.ForeColor = System.Drawing.Color.Red;
            this.rb_clear6.Location = new System.Drawing.Point(27, 38);
            this.rb_clear6.Name = "rb_clear6";
            this.rb_clear6.Size = new System.Drawing.Size(14, 13);
            this.rb_clear6.TabIndex = 5;
            this.rb_clear6.TabStop = true;
            this.rb_clear6.Tag = "6";
            this.rb_clear6.UseVisualStyleBackColor = true;
            this.rb_clear6.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set6
            // 
            this.rb_set6.AutoCheck = false;
            this.rb_set6.AutoSize = true;
            this.rb_set6.ForeColor = System.Drawing.Color.Green;
            this.rb_set6.Location = new System.Drawing.Point(27, 19);
            this.rb_set6.Name = "rb_set6";
            this.rb_set6.Size = new System.Drawing.Size(14, 13);
            this.rb_set6.TabIndex = 4;
            this.rb_set6.TabStop = true;
            this.rb_set6.Tag = "6";
            this.rb_set6.UseVisualStyleBackColor = true;
            this.rb_set6.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear7
            // 
            this.rb_clear7.AutoCheck = false;
            this.rb_clear7.AutoSize = true;
            this.rb_clear7.ForeColor = System.Drawing.Color.Red;
            this.rb_clear7.Location = new System.Drawing.Point(6, 38);
            this.rb_clear7.Name = "rb_clear7";
            this.rb_clear7.Size = new System.Drawing.Size(14, 13);
            this.rb_clear7.TabIndex = 3;
            this.rb_clear7.TabStop = true;
            this.rb_clear7.Tag = "7";
            this.rb_clear7.UseVisualStyleBackColor = true;
            this.rb_clear7.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set7
            // 
            this.rb_set7.AutoCheck = false;
            this.rb_set7.AutoSize = true;
            this.rb_set7.ForeColor = System.Drawing.Color.Green;
            this.rb_set7.Location = new System.Drawing.Point(6, 19);
            this.rb_set7.Name = "rb_set7";
            this.rb_set7.Size = new System.Drawing.Size(14, 13);
            this.rb_set7.TabIndex = 2;
            this.rb_set7.TabStop = true;
            this.rb_set7.Tag = "7";
            this.rb_set7.UseVisualStyleBackColor = true;
            this.rb_set7.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.rb_clear0);
            this.groupBox8.Controls.Add(this.rb_set0);
            this.groupBox8.Controls.Add(this.rb_clear1);
            this.groupBox8.Controls.Add(this.rb_set1);
            this.groupBox8.Controls.Add(this.rb_clear2);
            this.groupBox8.Controls.Add(this.rb_set2);
            this.groupBox8.Controls.Add(this.rb_clear3);
            this.groupBox8.Controls.Add(this.rb_set3);
            this.groupBox8.Location = new System.Drawing.Point(723, 84);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(90, 64);
            this.groupBox8.TabIndex = 12;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "3     2     1     0";
            // 
            // rb_clear0
            // 
            this.rb_clear0.AutoCheck = false;
            this.rb_clear0.AutoSize = true;
            this.rb_clear0.ForeColor = System.Drawing.Color.Red;
            this.rb_clear0.Location = new System.Drawing.Point(69, 38);
            this.rb_clear0.Name = "rb_clear0";
            this.rb_clear0.Size = new System.Drawing.Size(14, 13);
            this.rb_clear0.TabIndex = 4;
            this.rb_clear0.TabStop = true;
            this.rb_clear0.Tag = "0";
            this.rb_clear0.UseVisualStyleBackColor = true;
            this.rb_clear0.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set0
            // 
            this.rb_set0.AutoCheck = false;
            this.rb_set0.AutoSize = true;
            this.rb_set0.ForeColor = System.Drawing.Color.Green;
            this.rb_set0.Location = new System.Drawing.Point(69, 19);
            this.rb_set0.Name = "rb_set0";
            this.rb_set0.Size = new System.Drawing.Size(14, 13);
            this.rb_set0.TabIndex = 8;
            this.rb_set0.TabStop = true;
            this.rb_set0.Tag = "0";
            this.rb_set0.UseVisualStyleBackColor = true;
            this.rb_set0.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear1
            // 
            this.rb_clear1.AutoCheck = false;
            this.rb_clear1.AutoSize = true;
            this.rb_clear1.ForeColor = System.Drawing.Color.Red;
            this.rb_clear1.Location = new System.Drawing.Point(48, 38);
            this.rb_clear1.Name = "rb_clear1";
            this.rb_clear1.Size = new System.Drawing.Size(14, 13);
            this.rb_clear1.TabIndex = 7;
            this.rb_clear1.TabStop = true;
            this.rb_clear1.Tag = "1";
            this.rb_clear1.UseVisualStyleBackColor = true;
            this.rb_clear1.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set1
            // 
            this.rb_set1.AutoCheck = false;
            this.rb_set1.AutoSize = true;
            this.rb_set1.ForeColor = System.Drawing.Color.Green;
            this.rb_set1.Location = new System.Drawing.Point(48, 19);
            this.rb_set1.Name = "rb_set1";
            this.rb_set1.Size = new System.Drawing.Size(14, 13);
            this.rb_set1.TabIndex = 6;
            this.rb_set1.TabStop = true;
            this.rb_set1.Tag = "1";
            this.rb_set1.UseVisualStyleBackColor = true;
            this.rb_set1.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear2
            // 
            this.rb_clear2.AutoCheck = false;
            this.rb_clear2.AutoSize = true;
            this.rb_clear2.ForeColor = System.Drawing.Color.Red;
            this.rb_clear2.Location = new System.Drawing.Point(27, 38);
            this.rb_clear2.Name = "rb_clear2";
            this.rb_clear2.Size = new System.Drawing.Size(14, 13);
            this.rb_clear2.TabIndex = 5;
            this.rb_clear2.TabStop = true;
            this.rb_clear2.Tag = "2";
            this.rb_clear2.UseVisualStyleBackColor = true;
            this.rb_clear2.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set2
            // 
            this.rb_set2.AutoCheck = false;
            this.rb_set2.AutoSize = true;
            this.rb_set2.ForeColor = System.Drawing.Color.Green;
            this.rb_set2.Location = new System.Drawing.Point(27, 19);
            this.rb_set2.Name = "rb_set2";
            this.rb_set2.Size = new System.Drawing.Size(14, 13);
            this.rb_set2.TabIndex = 4;
            this.rb_set2.TabStop = true;
            this.rb_set2.Tag = "2";
            this.rb_set2.UseVisualStyleBackColor = true;
            this.rb_set2.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // rb_clear3
            // 
            this.rb_clear3.AutoCheck = false;
            this.rb_clear3.AutoSize = true;
            this.rb_clear3.ForeColor = System.Drawing.Color.Red;
            this.rb_clear3.Location = new System.Drawing.Point(6, 38);
            this.rb_clear3.Name = "rb_clear3";
            this.rb_clear3.Size = new System.Drawing.Size(14, 13);
            this.rb_clear3.TabIndex = 3;
            this.rb_clear3.TabStop = true;
            this.rb_clear3.Tag = "3";
            this.rb_clear3.UseVisualStyleBackColor = true;
            this.rb_clear3.Click += new System.EventHandler(this.radiobuttons_Clear_CheckedChanged);
            // 
            // rb_set3
            // 
            this.rb_set3.AutoCheck = false;
            this.rb_set3.AutoSize = true;
            this.rb_set3.ForeColor = System.Drawing.Color.Green;
            this.rb_set3.Location = new System.Drawing.Point(6, 19);
            this.rb_set3.Name = "rb_set3";
            this.rb_set3.Size = new System.Drawing.Size(14, 13);
            this.rb_set3.TabIndex = 2;
            this.rb_set3.TabStop = true;
            this.rb_set3.Tag = "3";
            this.rb_set3.UseVisualStyleBackColor = true;
            this.rb_set3.Click += new System.EventHandler(this.radiobuttons_Set_CheckedChanged);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(395, 168);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_Cancel.TabIndex = 14;
            this.btn_Cancel.Text = "Done";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(40, 84);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(24, 13);
            this.label5.TabIndex = 15;
            this.label5.Text = "Bits";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(314, 30);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(45, 13);
            this.label6.TabIndex = 16;
            this.label6.Text = "Decimal";
            // 
            // text_Decimal
            // 
            this.text_Decimal.Location = new System.Drawing.Point(365, 27);
            this.text_Decimal.Name = "text_Decimal";
            this.text_Decimal.ReadOnly = true;
            this.text_Decimal.Size = new System.Drawing.Size(126, 20);
            this.text_Decimal.TabIndex = 18;
            this.text_Decimal.Text = "0";
            this.text_Decimal.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // text_Binary
            // 
            this.text_Binary.Location = new System.Drawing.Point(610, 27);
            this.text_Binary.Name = "text_Binary";
            this.text_Binary.ReadOnly = true;
            this.text_Binary.Size = new System.Drawing.Size(203, 20);
            this.text_Binary.TabIndex = 20;
            this.text_Binary.Text = "00000000000000000000000000000000";
            this.text_Binary.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(565, 27);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(36, 13);
            this.label7.TabIndex = 19;
            this.label7.Text = "Binary";
            // 
            // DebugBoolean
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(848, 203);
            this.Controls.Add(this.text_Binary);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.text_Decimal);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.groupBox8);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.text_Hex);
            this.Name = "DebugBoolean";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Read/Write Binary - ";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox text_Hex;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rb_clear28;
        private System.Windows.Forms.RadioButton rb_set28;
        private System.Windows.Forms.RadioButton rb_clear29;
        private System.Windows.Forms.RadioButton rb_set29;
        private System.Windows.Forms.RadioButton rb_clear30;
        private System.Windows.Forms.RadioButton rb_set30;
        private System.Windows.Forms.RadioButton rb_clear31;
        private System.Windows.Forms.RadioButton rb_set31;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rb_clear24;
        private System.Windows.Forms.RadioButton rb_set24;
        private System.Windows.Forms.RadioButton rb_clear25;
        private System.Windows.Forms.RadioButton rb_set25;
        private System.Windows.Forms.RadioButton rb_clear26;
        private System.Windows.Forms.RadioButton rb_set26;
        private System.Windows.Forms.RadioButton rb_clear27;
        private System.Windows.Forms.RadioButton rb_set27;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.RadioButton rb_clear20;
        private System.Windows.Forms.RadioButton rb_set20;
        private System.Windows.Forms.RadioButton rb_clear21;
        private System.Windows.Forms.RadioButton rb_set21;
        private System.Windows.Forms.RadioButton rb_clear22;
        private System.Windows.Forms.RadioButton rb_set22;
        private System.Windows.Forms.RadioButton rb_clear23;
        private System.Windows.Forms.RadioButton rb_set23;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.RadioButton rb_clear16;
        private System.Windows.Forms.RadioButton rb_set16;
        private System.Windows.Forms.RadioButton rb_clear17;
        private System.Windows.Forms.RadioButton rb_set17;
        private System.Windows.Forms.RadioButton rb_clear18;
        private System.Windows.Forms.RadioButton rb_set18;
        private System.Windows.Forms.RadioButton rb_clear19;
        private System.Windows.Forms.RadioButton rb_set19;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.RadioButton rb_clear12;
        private System.Windows.Forms.RadioButton rb_set12;
        private System.Windows.Forms.RadioButton rb_clear13;
        private System.Windows.Forms.RadioButton rb_set13;
        private System.Windows.Forms.RadioButton rb_clear14;
        private System.Windows.Forms.RadioButton rb_set14;
        private System.Windows.Forms.RadioButton rb_clear15;
        private System.Windows.Forms.RadioButton rb_set15;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.RadioButton rb_clear8;
        private System.Windows.Forms.RadioButton rb_set8;
        private System.Windows.Forms.RadioButton rb_clear9;
        private System.Windows.Forms.RadioButton rb_set9;
        private System.Windows.Forms.RadioButton rb_clear10;
        private System.Windows.Forms.RadioButton rb_set10;
        private System.Windows.Forms.RadioButton rb_clear11;
        private System.Windows.Forms.RadioButton rb_set11;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.RadioButton rb_clear4;
        private System.Windows.Forms.RadioButton rb_set4;
        private System.Windows.Forms.RadioButton rb_clear5;
        private System.Windows.Forms.RadioButton rb_set5;
        private System.Windows.Forms.RadioButton rb_clear6;
        private System.Windows.Forms.RadioButton rb_set6;
        private System.Windows.Forms.RadioButton rb_clear7;
        private System.Windows.Forms.RadioButton rb_set7;
        private System.Windows.Forms.GroupBox groupBox8;
        private System.Windows.Forms.RadioButton rb_clear0;
        private System.Windows.Forms.RadioButton rb_set0;
        private System.Windows.Forms.RadioButton rb_clear1;
        private System.Windows.Forms.RadioButton rb_set1;
        private System.Windows.Forms.RadioButton rb_clear2;
        private System.Windows.Forms.RadioButton rb_set2;
        private System.Windows.Forms.RadioButton rb_clear3;
        private System.Windows.Forms.RadioButton rb_set3;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox text_Decimal;
        private System.Windows.Forms.TextBox text_Binary;
        private System.Windows.Forms.Label label7;
    }
}
