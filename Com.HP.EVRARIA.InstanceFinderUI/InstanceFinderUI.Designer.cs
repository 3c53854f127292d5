namespace Com.HP.EVRARIA.InstanceFinderUI
{
    partial class InstanceFinderUI
    {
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

        private void InitializeComponent()
        {
            this._HPlogo = new System.Windows.Forms.PictureBox();
            this._HeaderLbl = new System.Windows.Forms.Label();
            this._DisplayListBox = new System.Windows.Forms.ListView();
            this._DescrLbl = new System.Windows.Forms.Label();
            this._OkBtn = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this._HPlogo)).BeginInit();
            this.SuspendLayout();
            // 
            // _HPlogo
            // 
            this._HPlogo.Location = new System.Drawing.Point(13, 13);
            this._HPlogo.Name = "_HPlogo";
            this._HPlogo.Size = new System.Drawing.Size(65, 65);
            this._HPlogo.TabIndex = 0;
            this._HPlogo.TabStop = false;
            // 
            // _HeaderLbl
            // 
            this._HeaderLbl.AutoSize = true;
            this._HeaderLbl.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._HeaderLbl.Location = new System.Drawing.Point(88, 35);
            this._HeaderLbl.Name = "_HeaderLbl";
            this._HeaderLbl.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this._HeaderLbl.Size = new System.Drawing.Size(139, 19);
            this._HeaderLbl.TabIndex = 1;
            this._HeaderLbl.Text = "IDS_IFD_HEADER";
            // 
            // _DisplayListBox
            // 
            this._DisplayListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._DisplayListBox.BackColor = System.Drawing.Color.DimGray;
            this._DisplayListBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._DisplayListBox.ForeColor = System.Drawing.Color.White;
            this._DisplayListBox.FullRowSelect = true;
            this._DisplayListBox.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._DisplayListBox.HideSelection = false;
            this._DisplayListBox.Location = new System.Drawing.Point(12, 115);
            this._DisplayListBox.MultiSelect = false;
            this._DisplayListBox.Name = "_DisplayListBox";
            this._DisplayListBox.ShowGroups = false;
            this._DisplayListBox.Size = new System.Drawing.Size(662, 126);
            this._DisplayListBox.TabIndex = 2;
            this._DisplayListBox.UseCompatibleStateImageBehavior = false;
            this._DisplayListBox.View = System.Windows.Forms.View.Details;
            // 
            // _DescrLbl
            // 
            this._DescrLbl.AutoSize = true;
            this._DescrLbl.Location = new System.Drawing.Point(13, 85);
            this._DescrLbl.Name = "_DescrLbl";
            this._DescrLbl.Size = new System.Drawing.Size(106, 13);
            this._DescrLbl.TabIndex = 3;
            this._DescrLbl.Text = "IDS_IFD_Description";
            // 
            // _OkBtn
            // 
            this._OkBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._OkBtn.ForeColor = System.Drawing.Color.Black;
            this._OkBtn.Location = new System.Drawing.Point(599, 257);
            this._OkBtn.Name = "_OkBtn";
            this._OkBtn.Size = new System.Drawing.Size(75, 23);
            this._OkBtn.TabIndex = 4;
            this._OkBtn.Text = "IDS_IFD_OK";
            this._OkBtn.UseVisualStyleBackColor = true;
            // 
            // InstanceFinderUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(687, 292);
            this.Controls.Add(this._OkBtn);
            this.Controls.Add(this._DescrLbl);
            this.Controls.Add(this._DisplayListBox);
            this.Controls.Add(this._HeaderLbl);
            this.Controls.Add(this._HPlogo);
            this.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.ForeColor = System.Drawing.Color.White;
            this.Name = "InstanceFinderUI";
            this.Text = "Instance Finder";
            ((System.ComponentModel.ISupportInitialize)(this._HPlogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.PictureBox _HPlogo;
        private System.Windows.Forms.Label _HeaderLbl;
        private System.Windows.Forms.ListView _DisplayListBox;
        private System.Windows.Forms.Label _DescrLbl;
        private System.Windows.Forms.Button _OkBtn;
    }
}
