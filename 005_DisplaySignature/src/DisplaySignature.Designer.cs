namespace DisplaySignature
{
    partial class DisplaySignature
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.title = new System.Windows.Forms.Label();
            this.labelByteData = new System.Windows.Forms.Label();
            this.labelFormatComboBox = new System.Windows.Forms.Label();
            this.comboBoxFormat = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonDisplayImage = new System.Windows.Forms.Button();
            this.labelException = new System.Windows.Forms.Label();
            this.textBoxByteArray = new System.Windows.Forms.TextBox();
            this.SaveSignatureImage = new System.Windows.Forms.Button();
            this.labelDirectory = new System.Windows.Forms.Label();
            this.textBoxFilepath = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.labelSave = new System.Windows.Forms.Label();
            this.ExceptionMessage = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.buttonPopulateTestData = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // title
            // 
            this.title.AutoSize = true;
            this.title.Font = new System.Drawing.Font("Calibri", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.title.Location = new System.Drawing.Point(285, 19);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(306, 29);
            this.title.TabIndex = 0;
            this.title.Text = "Display Signature Application";
            this.title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelByteData
            // 
            this.labelByteData.AutoSize = true;
            this.labelByteData.Font = new System.Drawing.Font("Calibri", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelByteData.Location = new System.Drawing.Point(17, 138);
            this.labelByteData.Name = "labelByteData";
            this.labelByteData.Size = new System.Drawing.Size(97, 23);
            this.labelByteData.TabIndex = 1;
            this.labelByteData.Text = "Byte Data: ";
            // 
            // labelFormatComboBox
            // 
            this.labelFormatComboBox.AutoSize = true;
            this.labelFormatComboBox.Font = new System.Drawing.Font("Calibri", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelFormatComboBox.Location = new System.Drawing.Point(17, 73);
            this.labelFormatComboBox.Name = "labelFormatComboBox";
            this.labelFormatComboBox.Size = new System.Drawing.Size(76, 23);
            this.labelFormatComboBox.TabIndex = 3;
            this.labelFormatComboBox.Text = "Format: ";
            // 
            // comboBoxFormat
            // 
            this.comboBoxFormat.FormattingEnabled = true;
            this.comboBoxFormat.Items.AddRange(new object[] {
            "Ascii3Byte",
            "PointsBigEndian",
            "PointsLittleEndian"});
            this.comboBoxFormat.Location = new System.Drawing.Point(21, 99);
            this.comboBoxFormat.Name = "comboBoxFormat";
            this.comboBoxFormat.Size = new System.Drawing.Size(253, 21);
            this.comboBoxFormat.TabIndex = 4;
            this.comboBoxFormat.SelectedIndexChanged += new System.EventHandler(this.ComboBoxFormat_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Calibri", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(16, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(147, 23);
            this.label1.TabIndex = 5;
            this.label1.Text = "Signature Image: ";
            // 
            // buttonDisplayImage
            // 
            this.buttonDisplayImage.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonDisplayImage.Location = new System.Drawing.Point(20, 231);
            this.buttonDisplayImage.Name = "buttonDisplayImage";
            this.buttonDisplayImage.Size = new System.Drawing.Size(198, 31);
            this.buttonDisplayImage.TabIndex = 7;
            this.buttonDisplayImage.Text = "Display Signature";
            this.buttonDisplayImage.UseVisualStyleBackColor = true;
            this.buttonDisplayImage.Click += new System.EventHandler(this.ButtonDisplayImage_Click);
            // 
            // labelException
            // 
            this.labelException.AutoSize = true;
            this.labelException.Location = new System.Drawing.Point(239, 395);
            this.labelException.Name = "labelException";
            this.labelException.Size = new System.Drawing.Size(10, 13);
            this.labelException.TabIndex = 8;
            this.labelException.Text = " ";
            // 
            // textBoxByteArray
            // 
            this.textBoxByteArray.Location = new System.Drawing.Point(21, 164);
            this.textBoxByteArray.Multiline = true;
            this.textBoxByteArray.Name = "textBoxByteArray";
            this.textBoxByteArray.Size = new System.Drawing.Size(389, 348);
            this.textBoxByteArray.TabIndex = 9;
            // 
            // SaveSignatureImage
            // 
            this.SaveSignatureImage.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SaveSignatureImage.Location = new System.Drawing.Point(20, 403);
            this.SaveSignatureImage.Name = "SaveSignatureImage";
            this.SaveSignatureImage.Size = new System.Drawing.Size(180, 31);
            this.SaveSignatureImage.TabIndex = 10;
            this.SaveSignatureImage.Text = "Save Signature";
            this.SaveSignatureImage.UseVisualStyleBackColor = true;
            this.SaveSignatureImage.Click += new System.EventHandler(this.SaveSignatureImage_Click);
            // 
            // labelDirectory
            // 
            this.labelDirectory.AutoSize = true;
            this.labelDirectory.Font = new System.Drawing.Font("Calibri", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDirectory.Location = new System.Drawing.Point(16, 334);
            this.labelDirectory.Name = "labelDirectory";
            this.labelDirectory.Size = new System.Drawing.Size(358, 23);
            this.labelDirectory.TabIndex = 11;
            this.labelDirectory.Text = "File path including name of bmp file to save:";
            // 
            // textBoxFilepath
            // 
            this.textBoxFilepath.Location = new System.Drawing.Point(20, 360);
            this.textBoxFilepath.Multiline = true;
            this.textBoxFilepath.Name = "textBoxFilepath";
            this.textBoxFilepath.Size = new System.Drawing.Size(405, 24);
            this.textBoxFilepath.TabIndex = 12;
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(20, 38);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(405, 187);
            this.panel1.TabIndex = 13;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.SignaturePanelPaint);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.labelSave);
            this.groupBox1.Controls.Add(this.textBoxFilepath);
            this.groupBox1.Controls.Add(this.ExceptionMessage);
            this.groupBox1.Controls.Add(this.labelDirectory);
            this.groupBox1.Controls.Add(this.SaveSignatureImage);
            this.groupBox1.Controls.Add(this.panel1);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.buttonDisplayImage);
            this.groupBox1.Location = new System.Drawing.Point(428, 61);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(442, 482);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(17, 387);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(198, 13);
            this.label3.TabIndex = 16;
            this.label3.Text = "i.e. C:\\SampleImages\\sampleImage.bmp";
            // 
            // labelSave
            // 
            this.labelSave.AutoSize = true;
            this.labelSave.Location = new System.Drawing.Point(17, 438);
            this.labelSave.Name = "labelSave";
            this.labelSave.Size = new System.Drawing.Size(0, 13);
            this.labelSave.TabIndex = 15;
            // 
            // ExceptionMessage
            // 
            this.ExceptionMessage.AutoSize = true;
            this.ExceptionMessage.Location = new System.Drawing.Point(17, 294);
            this.ExceptionMessage.Name = "ExceptionMessage";
            this.ExceptionMessage.Size = new System.Drawing.Size(0, 13);
            this.ExceptionMessage.TabIndex = 14;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.buttonPopulateTestData);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Location = new System.Drawing.Point(12, 61);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(410, 482);
            this.groupBox2.TabIndex = 15;
            this.groupBox2.TabStop = false;
            // 
            // buttonPopulateTestData
            // 
            this.buttonPopulateTestData.Location = new System.Drawing.Point(269, 26);
            this.buttonPopulateTestData.Name = "buttonPopulateTestData";
            this.buttonPopulateTestData.Size = new System.Drawing.Size(129, 43);
            this.buttonPopulateTestData.TabIndex = 16;
            this.buttonPopulateTestData.Text = "Populate Sample Data (Optional)";
            this.buttonPopulateTestData.UseVisualStyleBackColor = true;
            this.buttonPopulateTestData.Click += new System.EventHandler(this.ButtonPopulateTestData_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "label2";
            // 
            // DisplaySignature
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(885, 555);
            this.Controls.Add(this.textBoxByteArray);
            this.Controls.Add(this.labelException);
            this.Controls.Add(this.comboBoxFormat);
            this.Controls.Add(this.labelFormatComboBox);
            this.Controls.Add(this.labelByteData);
            this.Controls.Add(this.title);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Name = "DisplaySignature";
            this.Text = "DisplaySignature";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label title;
        private System.Windows.Forms.Label labelByteData;
        private System.Windows.Forms.Label labelFormatComboBox;
        private System.Windows.Forms.ComboBox comboBoxFormat;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonDisplayImage;
        private System.Windows.Forms.Label labelException;
        private System.Windows.Forms.TextBox textBoxByteArray;
        private System.Windows.Forms.Button SaveSignatureImage;
        private System.Windows.Forms.Label labelDirectory;
        private System.Windows.Forms.TextBox textBoxFilepath;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label ExceptionMessage;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelSave;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buttonPopulateTestData;

        #endregion Windows Form Designer generated code
}
}
