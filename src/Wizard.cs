/*
 * Lets a user pick a SQL Server, a database and a table, then import a CSV file into that table or
 * export the table to a CSV file. Form1_Load fills the encoding list, the link fills the server
 * list, and entering the database box fetches database names. btnCommitDataBase_Click locks the
 * connection controls, loads the table list and enables Execute, and btnRollbackDataBase_Click
 * undoes that. The chosen file path lives only in lblFilePath.Text, which preview and execute both
 * read. Each server, database or table name is taken from SelectedItem when there is one,
 * otherwise from the typed text.
 */
using System;
using System.Windows.Forms;
using System.Text;

namespace DataBaseExtractWizard
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// DBマネージャ
        /// </summary>
        private DataBaseManager dbMngr = new DataBaseManager();

        /// <summary>
        /// CSVマネージャ
        /// </summary>
        private CsvManager csvMngr = new CsvManager();
        
        /// <summary>
        /// InitializeComponent creates every control and wires every event handler, so it must run
        /// before any other member touches a control.
        /// </summary>
        public Wizard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初期ロード処理です。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form1_Load(object sender, EventArgs e)
        {
            // An empty label text means no file has been chosen; btnPreView_Click and
            // btnExecute_Click both test its length for this.
            this.lblFilePath.Text = string.Empty;
            // Execute stays disabled until btnCommitDataBase_Click succeeds, so a table list is
            // loaded before any import or export can run.
            this.btnExecute.Enabled = false;

            // 文字コードの読み込み
            this.cbEncodingList.DataSource = this.dbMngr.GetEncodingName();
            // These column names must match those in the table that GetEncodingName returns; the
            // value column is later parsed with int.Parse as a code page.
            this.cbEncodingList.DisplayMember = "ENCODING_NAME";
            this.cbEncodingList.ValueMember = "INDEX";

            // 既定値の設定
            this.cbEncodingList.SelectedValue = System.Text.Encoding.Default.CodePage.ToString();
            // The double-quote option only matters for export, and import with header starts
            // checked; rbExport_CheckedChanged enables it when export is chosen.
            this.ckDoubleQuote.Enabled = false;
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // ToArray gives the combo box a fixed snapshot, so the list only changes when the link
            // is clicked again.
            cbServerList.DataSource = this.dbMngr.GetSqlServerAboveLAN().ToArray();
        }

        /// <summary>
        /// データベース一覧を取得する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbDatabaseList_Enter(object sender, EventArgs e)
        {
            // Runs on every focus entry, so the database list is refetched each time the user
            // enters the box.
            try
            {
                // Nothing typed and nothing selected: the server field is empty.
                if (this.cbServerList.Text.Length == 0 && this.cbServerList.SelectedItem == null)
                {
                    // The generic catch below shows this message, so the user sees it instead of
                    // the form failing.
                    throw new Exception("SQL Serverが選択されておりません。");
                }

                // The list is replaced only when the manager reports the list as active; otherwise
                // the previous list stays as it is.
                if (this.dbMngr.IsDatabaseListActive(this.txtUserId.Text, this.txtPassword.Text, this.rbWindowsAuth.Checked))
                {
                    // データベース一覧を取得
                    this.cbDatabaseList.DataSource = this.dbMngr.GetDatabaseByServerName(
                        this.cbServerList.SelectedItem == null ? this.cbServerList.Text : this.cbServerList.SelectedItem.ToString(), this.txtUserId.Text, this.txtPassword.Text, this.rbSQLServerAuth.Checked).ToArray();
                }
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException from the fetch gets a fixed message instead of its own
                // text.
                MessageBox.Show("データベースの一覧を取得できませんでした。");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// CSVファイルを読み込みます
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnReadFile_Click(object sender, EventArgs e)
        {
            try
            {
                // ファイル選択ダイアログ処理(おまじない)
                OpenFileDialog openFileDialog = new OpenFileDialog();

                // 指定ファイルの設定
                openFileDialog.Filter = "csvファイル(*.csv)|*.csv";

                // ファイル選択ダイアログのタイトル
                openFileDialog.Title = "csvファイルを選択してください";

                // ファイル選択処理
                if (openFileDialog.ShowDialog().Equals(DialogResult.OK))
                {
                    // The path is kept only in the label's text, which is the file that preview,
                    // import and export all use.
                    this.lblFilePath.Text = openFileDialog.FileName;
                }
                openFileDialog.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// プレビュー画面を表示する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPreView_Click(object sender, EventArgs e)
        {
            // The error text starts as the "no file" message and is cleared only after the preview
            // is built, so one MessageBox at the end covers both the no-file case and a failed
            // read.
            string errMsg = "csvファイルが読み込まれておりません。";

            // CSVファイルのパスが取得できたら
            if (this.lblFilePath.Text.Length > 0)
            {
                // rbImportHdr decides whether the first CSV line is read as a header, and the
                // encoding's SelectedValue is parsed as an int code page.
                try
                {
                    // プレビュー画面表示
                    Preview ppw = new Preview(
                        this, this.csvMngr.GetDataTableByCsvFile(
                                this.lblFilePath.Text, 
                                this.rbImportHdr.Checked,
                                int.Parse(this.cbEncodingList.SelectedValue.ToString())));
                    errMsg = string.Empty;
                }
                catch (Exception ex)
                {
                    errMsg = ex.Message;
                }
            }

            // エラーが発生掛けたら
            if (errMsg.Length > 0)
            {
                // ユーザにエラー内容をわかりやすく通知する
                MessageBox.Show(errMsg);
            }
        }

        /// <summary>
        /// データベース情報を確定し次の処理へ進める
        /// </summary>
        private void btnCommitDataBase_Click(object sender, EventArgs e)
        {
            // GetConnectionString fills this through its out parameter, and
            // GetTableListByConnetionString uses it.
            string cnnStr = string.Empty;

            try
            {
                // 接続情報の確認
                this.dbMngr.GetConnectionString(
                        this.cbServerList.SelectedItem == null ? this.cbServerList.Text : this.cbServerList.SelectedItem.ToString(),
                        this.cbDatabaseList.SelectedItem == null ? this.cbDatabaseList.Text : this.cbDatabaseList.SelectedItem.ToString(),
                        this.txtUserId.Text,
                        this.txtPassword.Text,
                        this.rbSQLServerAuth.Checked,
                        out cnnStr);

                // ボタンの活性・非活性処理
                this.btnRollbackDataBase.Enabled = true;
                // The connection controls are locked because btnExecute_Click rebuilds the
                // connection string from them, which keeps it equal to the committed one.
                this.btnCommitDataBase.Enabled = false;
                this.rbSQLServerAuth.Enabled = false;
                this.rbWindowsAuth.Enabled = false;
                this.cbServerList.Enabled = false;
                this.cbDatabaseList.Enabled = false;

                this.txtUserId.ReadOnly = true;
                this.txtPassword.ReadOnly = true;

                // If this call throws, the controls above are already locked and Rollback is
                // enabled, but Execute stays disabled.
                this.cbTableList.DataSource = this.dbMngr.GetTableListByConnetionString(cnnStr);
                this.cbTableList.Enabled = true;

                this.btnExecute.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        
        /// <summary>
        /// データベース選択画面へ戻る
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRollbackDataBase_Click(object sender, EventArgs e)
        {
            // ボタンの活性・非活性処理
            this.btnRollbackDataBase.Enabled = false;
            this.btnCommitDataBase.Enabled = true;
            this.rbSQLServerAuth.Enabled = true;
            this.rbWindowsAuth.Enabled = true;

            // The user ID and password are made read-only or editable again to match the auth
            // choice, as the two CheckedChanged handlers do.
            if (rbWindowsAuth.Checked)
            {
                this.txtUserId.ReadOnly = true;
                this.txtPassword.ReadOnly = true;
            }
            else
            {
                this.txtUserId.ReadOnly = false;
                this.txtPassword.ReadOnly = false;
            }
            this.cbServerList.Enabled = true;
            this.cbDatabaseList.Enabled = true;

            // Clearing DataSource empties the table list, so a later commit loads a fresh one.
            this.cbTableList.DataSource = null;
            this.cbTableList.Enabled = false;

            this.btnExecute.Enabled = false;
        }

        /// <summary>
        /// SQLServer認証用ボタンを押したらユーザIDとパスワードの入力を解除する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSQLServerAuth_CheckedChanged(object sender, EventArgs e)
        {
            // 入力制御
            this.txtUserId.ReadOnly = false;
            // With SQL Server authentication the credential boxes are editable and reachable with
            // Tab again.
            this.txtUserId.TabStop = true;
            this.txtPassword.ReadOnly = false;
            this.txtPassword.TabStop = true;
        }

        /// <summary>
        /// WindowsOS認証用ボタンを押したらユーザIDとパスワードを読み取り専用にする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnWindowsAuth_CheckedChanged(object sender, EventArgs e)
        {
            // 入力制御
            this.txtUserId.ReadOnly = true;
            // With Windows authentication the credentials are not entered, so the boxes are also
            // left out of the Tab order.
            this.txtUserId.TabStop = false;
            this.txtPassword.ReadOnly = true;
            this.txtPassword.TabStop = false;
        }

        /// <summary>
        /// エクスポート時はプレビューを不活性化し、ダブルクォートチェックを活性化する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbExport_CheckedChanged(object sender, EventArgs e)
        {
            // 入力制御
            this.btnPreView.Enabled = !this.rbExport.Checked;
            // Preview reads a CSV, which only applies to import, while quoting applies only to
            // export.
            this.ckDoubleQuote.Enabled = this.rbExport.Checked;
        }

        /// <summary>
        /// Runs the chosen import or export on the committed table and shows one result message at
        /// the end.
        /// </summary>
        private void btnExecute_Click(object sender, EventArgs e)
        {
            string cnnStr = string.Empty;

            // This message stays as it is when no file is chosen or GetConnectionString returns
            // false; only a finished import or export replaces it.
            string errMsg = "csvファイルが未選択です。";
            try
            {
                if (this.lblFilePath.Text.Length != 0)
                {
                    // 接続情報を生成
                    if (this.dbMngr.GetConnectionString(
                            this.cbServerList.SelectedItem == null ? this.cbServerList.Text : this.cbServerList.SelectedItem.ToString(),
                            this.cbDatabaseList.SelectedItem == null ? this.cbDatabaseList.Text : this.cbDatabaseList.SelectedItem.ToString(),
                            this.txtUserId.Text,
                            this.txtPassword.Text,
                            this.rbSQLServerAuth.Checked,
                            out cnnStr))
                    {
                        // エクスポート処理
                        if (this.rbExport.Checked)
                        {
                            // The export writes to the path held in lblFilePath, with quoting and
                            // encoding taken from the form.
                            this.csvMngr.OutputCsvFromTable(
                                cnnStr,
                                this.cbTableList.SelectedItem == null ? this.cbTableList.Text : this.cbTableList.SelectedItem.ToString(), 
                                this.lblFilePath.Text,
                                this.ckDoubleQuote.Checked,
                                int.Parse(this.cbEncodingList.SelectedValue.ToString()));
                        }
                        else
                        {
                            // インポート処理
                            this.csvMngr.InsertCsvData(cnnStr, 
                                this.cbTableList.SelectedItem == null ? this.cbTableList.Text : this.cbTableList.SelectedItem.ToString(),
                                this.lblFilePath.Text,
                                this.rbImportHdr.Checked,
                                int.Parse(this.cbEncodingList.SelectedValue.ToString()));
                        }
                        // Reached only when the import or export call returns without throwing.
                        errMsg = "完了しました。";
                    }
                }
            }
            catch(NotSupportedException nsEx)
            {
                // This clause must come before the general Exception catch, because C# rejects a
                // catch that a broader earlier catch already covers; answering Yes offers table
                // creation.
                if(DialogResult.Yes == MessageBox.Show(nsEx.Message + "\r\nテーブルを作成しますか？","テーブルを作成しますか？",MessageBoxButtons.YesNo))
                {
                    // The CSV is read again with the same header flag and code page, and
                    // TableDefiner receives it with the table name and connection string.
                    TableDefiner td = new TableDefiner(
                        this,this.csvMngr.GetDataTableByCsvFile(this.lblFilePath.Text, this.rbImportHdr.Checked, int.Parse(this.cbEncodingList.SelectedValue.ToString())),
                        this.cbTableList.SelectedItem == null ? this.cbTableList.Text : this.cbTableList.SelectedItem.ToString(),
                        cnnStr);
                    // The return skips the final MessageBox, so no result message is shown after
                    // the table-definition step starts.
                    return;
                }
                else
                {
                    errMsg = "インポートを行いませんでした。";
                }
            }
            catch (Exception ex)
            {
                // Any other failure shows its own message in the single MessageBox below.
                errMsg = ex.Message;
            }
            MessageBox.Show(errMsg);
        }
    }
}
