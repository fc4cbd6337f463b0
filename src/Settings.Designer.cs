namespace IxneTra
{
    partial class Settings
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
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Settings));
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.pushSyncingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.LogoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnRecentFile = new System.Windows.Forms.Button();
            this.grdRecentFiles = new System.Windows.Forms.DataGridView();
            this.panalRecentFile = new System.Windows.Forms.Panel();
            this.lblFiles = new System.Windows.Forms.Label();
            this.lblSyncing = new System.Windows.Forms.Label();
            this.pctSyncing = new System.Windows.Forms.PictureBox();
            this.pbGlobel = new System.Windows.Forms.PictureBox();
            this.pbSettings = new System.Windows.Forms.PictureBox();
            this.pctExplorer = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tmrRecentFiles = new System.Windows.Forms.Timer(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.updateLnk = new System.Windows.Forms.LinkLabel();
            this.labelVersion = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.contextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdRecentFiles)).BeginInit();
            this.panalRecentFile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctSyncing)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbGlobel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbSettings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctExplorer)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pushSyncingToolStripMenuItem,
            this.exitToolStripMenuItem,
            this.LogoutToolStripMenuItem});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(150, 70);
            // 
            // pushSyncingToolStripMenuItem
            // 
            this.pushSyncingToolStripMenuItem.Image = global::IxneTra.Properties.Resources.pausesync;
            this.pushSyncingToolStripMenuItem.Name = "pushSyncingToolStripMenuItem";
            this.pushSyncingToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.pushSyncingToolStripMenuItem.Text = "Pause syncing";
            this.pushSyncingToolStripMenuItem.Click += new System.EventHandler(this.pushSyncingToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Image = global::IxneTra.Properties.Resources.exit;
            this.exitToolStripMenuItem.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // LogoutToolStripMenuItem
            // 
            this.LogoutToolStripMenuItem.Image = global::IxneTra.Properties.Resources.logout;
            this.LogoutToolStripMenuItem.Name = "LogoutToolStripMenuItem";
            this.LogoutToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.LogoutToolStripMenuItem.Text = "Logout";
            this.LogoutToolStripMenuItem.Click += new System.EventHandler(this.LogoutToolStripMenuItem_Click);
            // 
            // btnRecentFile
            // 
            this.btnRecentFile.Location = new System.Drawing.Point(405, 20);
            this.btnRecentFile.Name = "btnRecentFile";
            this.btnRecentFile.Size = new System.Drawing.Size(120, 29);
            this.btnRecentFile.TabIndex = 4;
            this.btnRecentFile.Text = "Recent Files";
            this.btnRecentFile.UseVisualStyleBackColor = true;
            this.btnRecentFile.Visible = false;
            this.btnRecentFile.Click += new System.EventHandler(this.btnRecentFile_Click);
            // 
            // grdRecentFiles
            // 
            this.grdRecentFiles.AllowUserToAddRows = false;
            this.grdRecentFiles.AllowUserToDeleteRows = false;
            this.grdRecentFiles.AllowUserToResizeColumns = false;
            this.grdRecentFiles.AllowUserToResizeRows = false;
            this.grdRecentFiles.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.grdRecentFiles.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.grdRecentFiles.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Arial", 10F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdRecentFiles.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grdRecentFiles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Arial", 10F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grdRecentFiles.DefaultCellStyle = dataGridViewCellStyle2;
            this.grdRecentFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdRecentFiles.Location = new System.Drawing.Point(0, 0);
            this.grdRecentFiles.Name = "grdRecentFiles";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Arial", 10F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdRecentFiles.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.grdRecentFiles.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.grdRecentFiles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grdRecentFiles.Size = new System.Drawing.Size(384, 286);
            this.grdRecentFiles.TabIndex = 0;
            this.grdRecentFiles.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdRecentFiles_CellDoubleClick);
            this.grdRecentFiles.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.grdRecentFiles_CellFormatting);
            this.grdRecentFiles.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdRecentFiles_CellMouseEnter);
            this.grdRecentFiles.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdRecentFiles_CellMouseLeave);
            // 
            // panalRecentFile
            // 
            this.panalRecentFile.BackColor = System.Drawing.SystemColors.Control;
            this.panalRecentFile.Controls.Add(this.lblFiles);
            this.panalRecentFile.Controls.Add(this.grdRecentFiles);
            this.panalRecentFile.Location = new System.Drawing.Point(0, 43);
            this.panalRecentFile.Name = "panalRecentFile";
            this.panalRecentFile.Size = new System.Drawing.Size(384, 286);
            this.panalRecentFile.TabIndex = 6;
            // 
            // lblFiles
            // 
            this.lblFiles.AutoSize = true;
            this.lblFiles.BackColor = System.Drawing.Color.White;
            this.lblFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFiles.Location = new System.Drawing.Point(131, 110);
            this.lblFiles.Name = "lblFiles";
            this.lblFiles.Size = new System.Drawing.Size(117, 25);
            this.lblFiles.TabIndex = 7;
            this.lblFiles.Text = "Loading...";
            this.lblFiles.Visible = false;
            // 
            // lblSyncing
            // 
            this.lblSyncing.AutoSize = true;
            this.lblSyncing.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblSyncing.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            this.lblSyncing.ForeColor = System.Drawing.Color.Black;
            this.lblSyncing.Location = new System.Drawing.Point(36, 8);
            this.lblSyncing.Name = "lblSyncing";
            this.lblSyncing.Size = new System.Drawing.Size(75, 16);
            this.lblSyncing.TabIndex = 9;
            this.lblSyncing.Text = "Syncing...";
            // 
            // pctSyncing
            // 
            this.pctSyncing.Cursor = System.Windows.Forms.Cursors.AppStarting;
            this.pctSyncing.Image = global::IxneTra.Properties.Resources.sync;
            this.pctSyncing.Location = new System.Drawing.Point(10, 8);
            this.pctSyncing.Name = "pctSyncing";
            this.pctSyncing.Size = new System.Drawing.Size(16, 16);
            this.pctSyncing.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pctSyncing.TabIndex = 8;
            this.pctSyncing.TabStop = false;
            // 
            // pbGlobel
            // 
            this.pbGlobel.Image = global::IxneTra.Properties.Resources.globe1;
            this.pbGlobel.Location = new System.Drawing.Point(330, 15);
            this.pbGlobel.Name = "pbGlobel";
            this.pbGlobel.Size = new System.Drawing.Size(17, 17);
            this.pbGlobel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbGlobel.TabIndex = 2;
            this.pbGlobel.TabStop = false;
            this.pbGlobel.Click += new System.EventHandler(this.pbGlobel_Click);
            this.pbGlobel.MouseHover += new System.EventHandler(this.pbGlobel_MouseHover);
            // 
            // pbSettings
            // 
            this.pbSettings.Image = global::IxneTra.Properties.Resources.settings1;
            this.pbSettings.Location = new System.Drawing.Point(357, 15);
            this.pbSettings.Name = "pbSettings";
            this.pbSettings.Size = new System.Drawing.Size(17, 17);
            this.pbSettings.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbSettings.TabIndex = 1;
            this.pbSettings.TabStop = false;
            this.pbSettings.MouseHover += new System.EventHandler(this.pbSettings_MouseHover);
            // 
            // pctExplorer
            // 
            this.pctExplorer.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pctExplorer.Image = ((System.Drawing.Image)(resources.GetObject("pctExplorer.Image")));
            this.pctExplorer.Location = new System.Drawing.Point(299, 15);
            this.pctExplorer.Name = "pctExplorer";
            this.pctExplorer.Size = new System.Drawing.Size(21, 17);
            this.pctExplorer.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pctExplorer.TabIndex = 2;
            this.pctExplorer.TabStop = false;
            this.pctExplorer.Click += new System.EventHandler(this.pctExplorer_Click);
            this.pctExplorer.MouseHover += new System.EventHandler(this.pctExplorer_MouseHover);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label2.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(188, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 16);
            this.label2.TabIndex = 7;
            this.label2.Text = "Recent Files";
            // 
            // tmrRecentFiles
            // 
            this.tmrRecentFiles.Enabled = true;
            this.tmrRecentFiles.Interval = 500;
            this.tmrRecentFiles.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.pbSettings);
            this.panel1.Controls.Add(this.pbGlobel);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.pctExplorer);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(384, 47);
            this.panel1.TabIndex = 8;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(10, 8);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(150, 31);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.updateLnk);
            this.panel2.Controls.Add(this.labelVersion);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.pctSyncing);
            this.panel2.Controls.Add(this.lblSyncing);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 326);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(384, 34);
            this.panel2.TabIndex = 10;
            // 
            // updateLnk
            // 
            this.updateLnk.AutoSize = true;
            this.updateLnk.Location = new System.Drawing.Point(247, 10);
            this.updateLnk.Name = "updateLnk";
            this.updateLnk.Size = new System.Drawing.Size(88, 13);
            this.updateLnk.TabIndex = 14;
            this.updateLnk.TabStop = true;
            this.updateLnk.Text = "Update Available";
            this.updateLnk.Click += new System.EventHandler(this.updateLnk_LinkClicked);
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.BackColor = System.Drawing.Color.Transparent;
            this.labelVersion.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Bold);
            this.labelVersion.Location = new System.Drawing.Point(341, 11);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(40, 14);
            this.labelVersion.TabIndex = 12;
            this.labelVersion.Text = "1.0.0.0";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(246)))), ((int)(((byte)(246)))), ((int)(((byte)(246)))));
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(384, 2);
            this.label1.TabIndex = 10;
            // 
            // Settings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 360);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panalRecentFile);
            this.Controls.Add(this.btnRecentFile);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Settings";
            this.Text = "Norvinix";
            this.Deactivate += new System.EventHandler(this.Settings_Deactivate);
            this.Load += new System.EventHandler(this.Settings_Load);
            this.Leave += new System.EventHandler(this.Settings_Deactivate);
            this.contextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdRecentFiles)).EndInit();
            this.panalRecentFile.ResumeLayout(false);
            this.panalRecentFile.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctSyncing)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbGlobel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbSettings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctExplorer)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox pbSettings;
        private System.Windows.Forms.PictureBox pbGlobel;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem pushSyncingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem LogoutToolStripMenuItem;
        private System.Windows.Forms.Button btnRecentFile;
        private System.Windows.Forms.DataGridView grdRecentFiles;
        private System.Windows.Forms.Panel panalRecentFile;
        private System.Windows.Forms.Label lblFiles;
        private System.Windows.Forms.PictureBox pctExplorer;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox pctSyncing;
        private System.Windows.Forms.Label lblSyncing;
        private System.Windows.Forms.Timer tmrRecentFiles;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.LinkLabel updateLnk;
    }
}
