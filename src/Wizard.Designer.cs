namespace DataBaseExtractWizard
{
    partial class Wizard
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Wizard));
            this.cbServerList = new System.Windows.Forms.ComboBox();
            this.cbDatabaseList = new System.Windows.Forms.ComboBox();
            this.cbTableList = new System.Windows.Forms.ComboBox();
            this.txtUserId = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btnCommitDataBase = new System.Windows.Forms.Button();
            this.btnRollbackDataBase = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbImportNoHdr = new System.Windows.Forms.RadioButton();
            this.rbExport = new System.Windows.Forms.RadioButton();
            this.rbImportHdr = new System.Windows.Forms.RadioButton();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.btnReadFile = new System.Windows.Forms.Button();
            this.lblFilePath = new System.Windows.Forms.Label();
            this.btnExecute = new System.Windows.Forms.Button();
            this.btnPreView = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbWindowsAuth = new System.Windows.Forms.RadioButton();
            this.rbSQLServerAuth = new System.Windows.Forms.RadioButton();
            this.ckDoubleQuote = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cbEncodingList = new System.Windows.Forms.ComboBox();
            this.lnkSelectSQLServer = new System.Windows.Forms.LinkLabel();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbServerList
            // 
            this.cbServerList.FormattingEnabled = true;
            this.cbServerList.Location = new System.Drawing.Point(112, 16);
            this.cbServerList.Name = "cbServerList";
            this.cbServerList.Size = new System.Drawing.Size(328, 20);
            this.cbServerList.TabIndex = 0;
            // 
            // cbDatabaseList
            // 
            this.cbDatabaseList.FormattingEnabled = true;
            this.cbDatabaseList.Location = new System.Drawing.Point(116, 159);
            this.cbDatabaseList.Name = "cbDatabaseList";
            this.cbDatabaseList.Size = new System.Drawing.Size(328, 20);
            this.cbDatabaseList.TabIndex = 60;
            this.cbDatabaseList.Enter += new System.EventHandler(this.cbDatabaseList_Enter);
            // 
            // cbTableList
            // 
            this.cbTableList.Enabled = false;
            this.cbTableList.FormattingEnabled = true;
            this.cbTableList.Location = new System.Drawing.Point(116, 223);
            this.cbTableList.Name = "cbTableList";
            this.cbTableList.Size = new System.Drawing.Size(328, 20);
            this.cbTableList.TabIndex = 90;
            // 
            // txtUserId
            // 
            this.txtUserId.Location = new System.Drawing.Point(104, 41);
            this.txtUserId.Name = "txtUserId";
            this.txtUserId.Size = new System.Drawing.Size(303, 19);
            this.txtUserId.TabIndex = 40;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(104, 66);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(303, 19);
            this.txtPassword.TabIndex = 50;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 12);
            this.label2.TabIndex = 6;
            this.label2.Text = "ユーザーID";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 69);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(52, 12);
            this.label3.TabIndex = 7;
            this.label3.Text = "パスワード";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 162);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(62, 12);
            this.label4.TabIndex = 8;
            this.label4.Text = "データベース";
            // 
            // btnCommitDataBase
            // 
            this.btnCommitDataBase.Location = new System.Drawing.Point(116, 189);
            this.btnCommitDataBase.Name = "btnCommitDataBase";
            this.btnCommitDataBase.Size = new System.Drawing.Size(156, 23);
            this.btnCommitDataBase.TabIndex = 70;
            this.btnCommitDataBase.Text = "データベースの確定";
            this.btnCommitDataBase.UseVisualStyleBackColor = true;
            this.btnCommitDataBase.Click += new System.EventHandler(this.btnCommitDataBase_Click);
            // 
            // btnRollbackDataBase
            // 
            this.btnRollbackDataBase.Enabled = false;
            this.btnRollbackDataBase.Location = new System.Drawing.Point(288, 189);
            this.btnRollbackDataBase.Name = "btnRollbackDataBase";
            this.btnRollbackDataBase.Size = new System.Drawing.Size(156, 23);
            this.btnRollbackDataBase.TabIndex = 80;
            this.btnRollbackDataBase.Text = "データベース再選択";
            this.btnRollbackDataBase.UseVisualStyleBackColor = true;
            this.btnRollbackDataBase.Click += new System.EventHandler(this.btnRollbackDataBase_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 226);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(43, 12);
            this.label5.TabIndex = 11;
            this.label5.Text = "テーブル";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbImportNoHdr);
            this.groupBox1.Controls.Add(this.rbExport);
            this.groupBox1.Controls.Add(this.rbImportHdr);
            this.groupBox1.Location = new System.Drawing.Point(12, 255);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(430, 45);
            this.groupBox1.TabIndex = 100;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "処理選択";
            // 
            // rbImportNoHdr
            // 
            this.rbImportNoHdr.AutoSize = true;
            this.rbImportNoHdr.Location = new System.Drawing.Point(223, 18);
            this.rbImportNoHdr.Name = "rbImportNoHdr";
            this.rbImportNoHdr.Size = new System.Drawing.Size(115, 16);
            this.rbImportNoHdr.TabIndex = 0;
            this.rbImportNoHdr.Text = "インポート(ヘッダ無)";
            this.rbImportNoHdr.UseVisualStyleBackColor = true;
            // 
            // rbExport
            // 
            this.rbExport.AutoSize = true;
            this.rbExport.Location = new System.Drawing.Point(347, 18);
            this.rbExport.Name = "rbExport";
            this.rbExport.Size = new System.Drawing.Size(77, 16);
            this.rbExport.TabIndex = 0;
            this.rbExport.Text = "エクスポート";
            this.rbExport.UseVisualStyleBackColor = true;
            this.rbExport.CheckedChanged += new System.EventHandler(this.rbExport_CheckedChanged);
            // 
            // rbImportHdr
            // 
            this.rbImportHdr.AutoSize = true;
            this.rbImportHdr.Checked = true;
            this.rbImportHdr.Location = new System.Drawing.Point(102, 18);
            this.rbImportHdr.Name = "rbImportHdr";
            this.rbImportHdr.Size = new System.Drawing.Size(115, 16);
            this.rbImportHdr.TabIndex = 0;
            this.rbImportHdr.TabStop = true;
            this.rbImportHdr.Text = "インポート(ヘッダ有)";
            this.rbImportHdr.UseVisualStyleBackColor = true;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // btnReadFile
            // 
            this.btnReadFile.Location = new System.Drawing.Point(12, 339);
            this.btnReadFile.Name = "btnReadFile";
            this.btnReadFile.Size = new System.Drawing.Size(75, 23);
            this.btnReadFile.TabIndex = 120;
            this.btnReadFile.Text = "ファイル読込";
            this.btnReadFile.UseVisualStyleBackColor = true;
            this.btnReadFile.Click += new System.EventHandler(this.btnReadFile_Click);
            // 
            // lblFilePath
            // 
            this.lblFilePath.AutoSize = true;
            this.lblFilePath.Location = new System.Drawing.Point(14, 375);
            this.lblFilePath.MaximumSize = new System.Drawing.Size(420, 25);
            this.lblFilePath.Name = "lblFilePath";
            this.lblFilePath.Size = new System.Drawing.Size(420, 25);
            this.lblFilePath.TabIndex = 0;
            this.lblFilePath.Text = resources.GetString("lblFilePath.Text");
            // 
            // btnExecute
            // 
            this.btnExecute.Location = new System.Drawing.Point(369, 415);
            this.btnExecute.Name = "btnExecute";
            this.btnExecute.Size = new System.Drawing.Size(75, 23);
            this.btnExecute.TabIndex = 150;
            this.btnExecute.Text = "実行";
            this.btnExecute.UseVisualStyleBackColor = true;
            this.btnExecute.Click += new System.EventHandler(this.btnExecute_Click);
            // 
            // btnPreView
            // 
            this.btnPreView.Location = new System.Drawing.Point(114, 339);
            this.btnPreView.Name = "btnPreView";
            this.btnPreView.Size = new System.Drawing.Size(75, 23);
            this.btnPreView.TabIndex = 130;
            this.btnPreView.Text = "プレビュー";
            this.btnPreView.UseVisualStyleBackColor = true;
            this.btnPreView.Click += new System.EventHandler(this.btnPreView_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbWindowsAuth);
            this.groupBox2.Controls.Add(this.rbSQLServerAuth);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.txtUserId);
            this.groupBox2.Controls.Add(this.txtPassword);
            this.groupBox2.Location = new System.Drawing.Point(12, 48);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(428, 98);
            this.groupBox2.TabIndex = 10;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "認証方法";
            this.groupBox2.UseCompatibleTextRendering = true;
            // 
            // rbWindowsAuth
            // 
            this.rbWindowsAuth.AutoSize = true;
            this.rbWindowsAuth.Location = new System.Drawing.Point(122, 18);
            this.rbWindowsAuth.Name = "rbWindowsAuth";
            this.rbWindowsAuth.Size = new System.Drawing.Size(115, 16);
            this.rbWindowsAuth.TabIndex = 30;
            this.rbWindowsAuth.Text = "統合Windows認証";
            this.rbWindowsAuth.UseVisualStyleBackColor = true;
            this.rbWindowsAuth.CheckedChanged += new System.EventHandler(this.btnWindowsAuth_CheckedChanged);
            // 
            // rbSQLServerAuth
            // 
            this.rbSQLServerAuth.AutoSize = true;
            this.rbSQLServerAuth.Checked = true;
            this.rbSQLServerAuth.Location = new System.Drawing.Point(11, 18);
            this.rbSQLServerAuth.Name = "rbSQLServerAuth";
            this.rbSQLServerAuth.Size = new System.Drawing.Size(105, 16);
            this.rbSQLServerAuth.TabIndex = 20;
            this.rbSQLServerAuth.TabStop = true;
            this.rbSQLServerAuth.Text = "SQL Server認証";
            this.rbSQLServerAuth.UseVisualStyleBackColor = true;
            this.rbSQLServerAuth.CheckedChanged += new System.EventHandler(this.btnSQLServerAuth_CheckedChanged);
            // 
            // ckDoubleQuote
            // 
            this.ckDoubleQuote.AutoSize = true;
            this.ckDoubleQuote.Location = new System.Drawing.Point(277, 343);
            this.ckDoubleQuote.Name = "ckDoubleQuote";
            this.ckDoubleQuote.Size = new System.Drawing.Size(157, 16);
            this.ckDoubleQuote.TabIndex = 140;
            this.ckDoubleQuote.Text = "ダブルクォーテーション(\")付き";
            this.ckDoubleQuote.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(14, 312);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(56, 12);
            this.label6.TabIndex = 162;
            this.label6.Text = "文字コード";
            // 
            // cbEncodingList
            // 
            this.cbEncodingList.FormattingEnabled = true;
            this.cbEncodingList.Location = new System.Drawing.Point(116, 309);
            this.cbEncodingList.Name = "cbEncodingList";
            this.cbEncodingList.Size = new System.Drawing.Size(328, 20);
            this.cbEncodingList.TabIndex = 110;
            // 
            // lnkSelectSQLServer
            // 
            this.lnkSelectSQLServer.AutoSize = true;
            this.lnkSelectSQLServer.Location = new System.Drawing.Point(10, 19);
            this.lnkSelectSQLServer.Name = "lnkSelectSQLServer";
            this.lnkSelectSQLServer.Size = new System.Drawing.Size(96, 12);
            this.lnkSelectSQLServer.TabIndex = 164;
            this.lnkSelectSQLServer.TabStop = true;
            this.lnkSelectSQLServer.Text = "SQL Serverを選択";
            this.lnkSelectSQLServer.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // Wizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(463, 448);
            this.Controls.Add(this.lnkSelectSQLServer);
            this.Controls.Add(this.cbEncodingList);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.ckDoubleQuote);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnPreView);
            this.Controls.Add(this.btnExecute);
            this.Controls.Add(this.lblFilePath);
            this.Controls.Add(this.btnReadFile);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.btnRollbackDataBase);
            this.Controls.Add(this.btnCommitDataBase);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cbTableList);
            this.Controls.Add(this.cbDatabaseList);
            this.Controls.Add(this.cbServerList);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Wizard";
            this.Text = "データインポート/エクスポートウィザード";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox cbServerList;
        private System.Windows.Forms.ComboBox cbDatabaseList;
        private System.Windows.Forms.ComboBox cbTableList;
        private System.Windows.Forms.TextBox txtUserId;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnCommitDataBase;
        private System.Windows.Forms.Button btnRollbackDataBase;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbExport;
        private System.Windows.Forms.RadioButton rbImportHdr;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Button btnReadFile;
        private System.Windows.Forms.Label lblFilePath;
        private System.Windows.Forms.Button btnExecute;
        private System.Windows.Forms.Button btnPreView;
        private System.Windows.Forms.RadioButton rbImportNoHdr;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rbWindowsAuth;
        private System.Windows.Forms.RadioButton rbSQLServerAuth;
        private System.Windows.Forms.CheckBox ckDoubleQuote;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox cbEncodingList;
        private System.Windows.Forms.LinkLabel lnkSelectSQLServer;
    }
}
