/*
 * Lets the user define the columns of a new SQL Server table and creates it. The grid starts with
 * one row per column of the given DataTable and has cells for name, PK, NOT NULL, a data type
 * chosen from a list read through DataBaseManager, and length. While editing, the handlers make
 * ticking PK force NOT NULL and unlock the length cell only for types that take one, checking it
 * against that type's range. The create button checks every row again, builds a CREATE TABLE
 * statement with bracketed names, runs it, and closes the form, which shows the parent Wizard
 * again.
 */
using System;
using System.Windows.Forms;
using System.Runtime;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Text.RegularExpressions;

using System.Data.SqlClient;

namespace DataBaseExtractWizard
{
    /// <summary>
    /// テーブルの作成ダイアログ
    /// </summary>
    public class TableDefiner : System.Windows.Forms.Form
    {

        #region パブリック メソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="wizard">親画面</param>
        /// <param name="dt">DataTable</param>
        /// <param name="tableName">作成するテーブル名</param>
        /// <param name="connectionString">接続情報</param>
        public TableDefiner(Wizard wizard, DataTable dt, string tableName, string connectionString)
        {
            this.parentForm = wizard;
            this.iDt = dt;
            this.iTableName = tableName;
            this.iConectionString = connectionString;
            InitializeComponent();
            // Show raises Load, which reads the type list from the server and fills the grid; the
            // parent is hidden after that and shown again in TableDefiner_FormClosing.
            this.Show();
            this.parentForm.Hide();
        }

        #endregion

        #region プロテクト メソッド

        /// <summary>
        /// 後始末
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion

        #region プライベート メンバ

        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// データグリッド
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridView1;

        /// <summary>
        /// 作成ボタン
        /// </summary>
        private System.Windows.Forms.Button btnExecute;

        /// <summary>
        /// 閉じるボタン
        /// </summary>
        private System.Windows.Forms.Button btnClose;

        /// <summary>
        /// DataTable
        /// </summary>
        private DataTable iDt = new DataTable();

        /// <summary>
        /// dataGridViewComboBoxEditingControl
        /// </summary>
        private DataGridViewComboBoxEditingControl dataGridViewComboBox;

        /// <summary>
        /// 親画面
        /// </summary>
        private Wizard parentForm = new Wizard();

        /// <summary>
        /// テーブル名
        /// </summary>
        private string iTableName = string.Empty;

        /// <summary>
        /// 接続情報
        /// </summary>
        private string iConectionString = string.Empty;

        /// <summary>
        /// csv管理
        /// </summary>
        private CsvManager csvMngr = new CsvManager();

        /// <summary>
        /// db管理
        /// </summary>
        private DataBaseManager dbMngr = new DataBaseManager();

        #endregion

        #region プライベート メソッド

        /// <summary>
        /// テーブルの作成画面ロード
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void TableDefiner_Load(object sender, EventArgs e)
        {
            // データ型用データ取得
            List<string> lstDataType = new List<string>();
            // The names returned become the items of the type column; the switches in this class
            // compare the chosen item as a plain string such as varchar or nvarchar.
            lstDataType = this.dbMngr.GetSQLServerDataTypes(this.iConectionString);

            // データグリッドのデザインを作る
            DataGridViewTextBoxColumn column0 = new DataGridViewTextBoxColumn();
            column0.HeaderText = "カラム名称";
            column0.Name = "ColumnName";
            column0.Width = 200;
            column0.SortMode = DataGridViewColumnSortMode.NotSortable; //クリックしてもソートさせない

            DataGridViewCheckBoxColumn column1 = new DataGridViewCheckBoxColumn();
            column1.DataPropertyName = "PK";
            column1.HeaderText = "Primary Key制約";
            column1.Width = 84;
            // TrueValue and FalseValue make the check boxes hold bool values, which the (bool)
            // casts in the click handler and in btnExecute_Click read.
            column1.TrueValue = true;
            column1.FalseValue = false;
            column1.SortMode = DataGridViewColumnSortMode.NotSortable; //クリックしてもソートさせない

            DataGridViewCheckBoxColumn column2 = new DataGridViewCheckBoxColumn();
            column2.DataPropertyName = "NotNull";
            column2.HeaderText = "NOT NULL制約";
            column2.Width = 70;
            column2.TrueValue = true;
            column2.FalseValue = false;
            column2.SortMode = DataGridViewColumnSortMode.NotSortable; //クリックしてもソートさせない

            DataGridViewComboBoxColumn column3 = new DataGridViewComboBoxColumn();
            column3.DataPropertyName = "DataType";
            column3.DataSource = lstDataType;
            column3.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
            column3.HeaderText = "データ型";
            column3.Width = 197;
            column3.SortMode = DataGridViewColumnSortMode.NotSortable; //クリックしてもソートさせない

            DataGridViewTextBoxColumn column4 = new DataGridViewTextBoxColumn();
            column4.HeaderText = "データ長";
            column4.Name = "DataSize";
            column4.Width = 70;
            // Length stays locked until a type that takes a length is chosen; the handlers unlock
            // it and turn it white. The cells are locked one by one below, because under Mono a
            // read-only column keeps every cell locked.
            column4.SortMode = DataGridViewColumnSortMode.NotSortable; //クリックしてもソートさせない

            // The order of adding sets the indexes used everywhere below: 0 name, 1 PK, 2 NOT
            // NULL, 3 type, 4 length, and the handlers reach neighbouring cells by offsets such as
            // ColumnIndex + 3.
            this.dataGridView1.Columns.Add(column0);
            this.dataGridView1.Columns.Add(column1);
            this.dataGridView1.Columns.Add(column2);
            this.dataGridView1.Columns.Add(column3);
            this.dataGridView1.Columns.Add(column4);

            // カラム名をデータグリッドにセットする
            for (int i = 0; i < this.iDt.Columns.Count ; i++)
            {
                // Rows.Add inserts before the grid's empty row for new entries, so the added row
                // is at index i.
                this.dataGridView1.Rows.Add();
                this.dataGridView1.Rows[i].Cells[0].Value = this.iDt.Columns[i].ColumnName;

                // Length starts as an empty string rather than null, so the ToString call on it in
                // btnExecute_Click has a value for these rows.
                this.dataGridView1.Rows[i].Cells[4].Value = string.Empty;
                this.dataGridView1.Rows[i].Cells[4].Style.BackColor = Color.LightGray;
                this.dataGridView1.Rows[i].Cells[4].ReadOnly = true;
            }
        }

        /// <summary>
        /// テーブルの作成画面クローズ
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void TableDefiner_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs for every way of closing, including both buttons, and brings back the parent
            // hidden in the constructor.
            this.Dispose();
            this.parentForm.Show();
            this.parentForm.Activate();
            this.parentForm.Focus();
        }

        /// <summary>
        /// 実行ボタンクリック
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void btnExecute_Click(object sender, EventArgs e)
        {
            StringBuilder createTableSQL = new StringBuilder();
            StringBuilder primaryKeySQL = new StringBuilder();
            DataGridViewRow dgvRow;
            SqlConnection cn = null;
            SqlCommand cmd = null;
            int count = 0;
            string showMsg = string.Empty;
            // Each ] is doubled so the name stays inside its bracket quoting: a]b becomes [a]]b].
            // Column and type names get the same treatment below.
            string tableName = this.iTableName == null ? string.Empty : this.iTableName.Replace("]", "]]");
            
            bool IsPrimaryKey = false;

            // 入力チェック
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                // First pass over every row, including the empty new-entry row, whose null cells
                // keep it out of the checks; count is the 1-based row number shown in any message.
                count++;

                    try
                    {
                        if(!string.IsNullOrEmpty((string)row.Cells[0].Value) || !string.IsNullOrEmpty((string)row.Cells[3].Value))
                        {
                            // カラム名、データ型のどちらかに入力されていたら・・・
                            if (row.Cells[0].Value != null && row.Cells[0].Value.ToString().Length != 0)
                            {
                                // カラム名が入力されている場合・・・
                                if (row.Cells[3].Value == null || row.Cells[3].Value.ToString().Length == 0)
                                {
                                    // データ型が指定されていなかったらエラー
                                    throw new Exception("カラム名称を入力した場合はデータ型を指定して下さい。");
                                }
                            }
                            else
                            {
                                // データ型だけが指定されている場合はエラー
                                throw new Exception("データ型を指定した場合はカラム名称を入力して下さい。");
                            }

                            // データ長が入力されている場合はその形式をチェックする
                            try
                            {
                                // CheckDataTypeFormat throws when the length does not fit the
                                // type, and the catch below shows the message with the row number
                                // and returns before anything is sent to the server. A varchar
                                // with length 9000 on the second row reports row 2.
                                CheckDataTypeFormat(row.Cells[3].Value.ToString(), row.Cells[4].Value.ToString());
                            }
                            catch (Exception e2)
                            {
                                throw e2;
                            }

                            // Set when any checked row has PK ticked; it decides both the question
                            // below and whether a key constraint is appended.
                            if (!IsPrimaryKey)
                            {
                                if (row.Cells[1].Value != null ? (bool)row.Cells[1].Value : false)
                                {
                                    IsPrimaryKey = true;
                                }
                            }

                        }
                    }
                    catch (Exception e2)
                    {
                        showMsg = "行番号" + count.ToString() + "：" + "\r\n" + e2.Message;
                        System.Windows.Forms.MessageBox.Show(showMsg);
                        return;
                    }
            }

            if (IsPrimaryKey == false)
            {
                // Answering Yes creates the table without a primary key; No returns to the grid
                // with its entries intact.
                System.Windows.Forms.DialogResult ret = System.Windows.Forms.MessageBox.Show("PKの指定がありません。" + "\r\n" + "このまま続行しますか？", "PKの指定がありません", MessageBoxButtons.YesNo);
                if (ret == System.Windows.Forms.DialogResult.No)
                {
                    return;
                }
            }

            createTableSQL.Append("CREATE TABLE [");
            createTableSQL.Append(tableName);
            createTableSQL.Append("](");

            // Second pass stops before the last row, the empty new-entry row, and skips rows whose
            // name cell is null.
            for (int i = 0; i < (dataGridView1.Rows.Count - 1); i++)
            {
                dgvRow = dataGridView1.Rows[i];

                if (dgvRow.Cells[0].Value != null)
                {
                    createTableSQL.Append("[");
                    createTableSQL.Append(dgvRow.Cells[0].Value.ToString().Replace("]", "]]"));
                    createTableSQL.Append("] [");
                    createTableSQL.Append(dgvRow.Cells[3].Value.ToString().Replace("]", "]]"));
                    createTableSQL.Append("]");

                    // Only these seven types get a parenthesised length, copied as typed from the
                    // length cell; any row reaching here with one of them has passed
                    // CheckDataTypeFormat in the first pass. Other types are written bare, so
                    // [int] takes no length.
                    switch (dgvRow.Cells[3].Value.ToString())
                    {
                        case "char":
                        case "binary":
                        case "varbinary":
                        case "varchar":
                        case "nchar":
                        case "nvarchar":
                        case "float":
                            createTableSQL.Append("(");
                            createTableSQL.Append(dgvRow.Cells[4].Value.ToString());
                            createTableSQL.Append(") ");
                            break;
                        default:
                            break;
                    }

                    // NOT NULL follows straight after the type text: [int]NOT NULL, or
                    // [varchar](50) NOT NULL when a length was added.
                    if (dgvRow.Cells[2].Value != null && (bool)dgvRow.Cells[2].Value)
                    {
                        createTableSQL.Append("NOT NULL ");
                    }

                    createTableSQL.Append(", ");

                    if (dgvRow.Cells[1].Value != null && (bool)dgvRow.Cells[1].Value)
                    {
                        // Key columns collect in grid order, each as [name] ASC followed by a
                        // comma.
                        primaryKeySQL.Append("[");
                        primaryKeySQL.Append(dgvRow.Cells[0].Value.ToString().Replace("]", "]]"));
                        primaryKeySQL.Append("] ASC , ");
                    }
                }
            }

            // Drops the comma and space after the last column. For table T with a single int
            // column id ticked as PK the text is now CREATE TABLE [T]([id] [int]NOT NULL with a
            // trailing space.
            createTableSQL = createTableSQL.Remove(createTableSQL.Length - 2, 2);

            if (IsPrimaryKey)
            {
                // Continuing the example, the key list trims to [id] ASC and the statement gains ,
                // CONSTRAINT [T_P] PRIMARY KEY CLUSTERED ( [id] ASC ) WITH (IGNORE_DUP_KEY = OFF)
                // ON [PRIMARY] ) ON [PRIMARY], naming the key after the table with _P.
                primaryKeySQL = primaryKeySQL.Remove(primaryKeySQL.Length - 2, 2);
                createTableSQL.Append(", CONSTRAINT [");
                createTableSQL.Append(tableName);
                createTableSQL.Append("_P] PRIMARY KEY CLUSTERED ( ");
                createTableSQL.Append(primaryKeySQL.ToString());
                createTableSQL.Append(") WITH (IGNORE_DUP_KEY = OFF) ON [PRIMARY] ");
                createTableSQL.Append(") ON [PRIMARY] ");
            }
            else
            {
                // Without a PK the column list is only closed.
                createTableSQL.Append(") ");
            }

            // テーブル作成
            try
            {
                // The statement runs as one command on a new connection; showMsg ends up holding
                // either the completion text or the server's error message.
                cn = new SqlConnection(this.iConectionString);
                cn.Open();

                cmd = new SqlCommand(createTableSQL.ToString(), cn);
                cmd.ExecuteNonQuery();

                showMsg = "完了しました。";

            }
            catch (Exception e2)
            {
                showMsg = e2.Message;
            }
            finally
            {
                if (cn != null)
                {
                    cn.Close();
                }
            }
            System.Windows.Forms.MessageBox.Show(showMsg);
            // The form closes after success and after failure alike, so a failed create loses the
            // grid's entries.
            this.Close();
        }

        /// <summary>
        /// 閉じるボタンクリック
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// セル値変更時
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">EventArgsオブジェクト</param>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                string before;
                string after;

                // カラム名
                if (e.ColumnIndex == 0)
                {
                    // データ型
                    before = this.dataGridView1[e.ColumnIndex + 3, e.RowIndex].Value == null ? string.Empty : this.dataGridView1[e.ColumnIndex + 3, e.RowIndex].Value.ToString();
                    // A name change reapplies the lock on length from the row's current type: the
                    // eight types that take a length unlock it and turn it white, any other type
                    // or none locks it grey. The length value is left as it is.
                    switch (before)
                    {
                        case "varchar":
                        case "char":
                        case "nvarchar":
                        case "nchar":
                        case "binary":
                        case "varbinary":
                        case "float":
                        case "sysname":
                            this.dataGridView1[e.ColumnIndex + 4, e.RowIndex].ReadOnly = false;
                            this.dataGridView1[e.ColumnIndex + 4, e.RowIndex].Style.BackColor = Color.White;
                            break;
                        default:
                            this.dataGridView1[e.ColumnIndex + 4, e.RowIndex].ReadOnly = true;
                            this.dataGridView1[e.ColumnIndex + 4, e.RowIndex].Style.BackColor = Color.LightGray;
                            break;
                    }
                }
                // データ長
                else if (e.ColumnIndex == 4)
                {
                    // データ型に何か入力されている場合だけ行う
                    if (this.dataGridView1[e.ColumnIndex - 1, e.RowIndex].Value != null)
                    {
                        // Runs only when the row has a type; the new length, empty when the cell
                        // was cleared, is checked against it.
                        try
                        {
                            after = this.dataGridView1[e.ColumnIndex, e.RowIndex].Value == null ? string.Empty : this.dataGridView1[e.ColumnIndex, e.RowIndex].Value.ToString();

                            CheckDataTypeFormat(this.dataGridView1[e.ColumnIndex - 1, e.RowIndex].Value.ToString(), after);
                        }
                        catch (Exception e2)
                        {
                            // セルに何かが存在していた場合のみ処理をおこなう
                            if (this.dataGridView1[e.ColumnIndex, e.RowIndex].Value != null)
                            {
                                MessageBox.Show(e2.Message);
                                // Clearing sets Value to null, which raises this handler again:
                                // the empty length fails once more for a type that needs one, but
                                // the cell is now null, so no second message appears and it stops
                                // there. Types that take no length accept any value.
                                this.dataGridView1[e.ColumnIndex, e.RowIndex].Value = null;
                            }
                        }
                    }
                }
            }
            catch (Exception e2)
            {
                // Any other exception in this handler is shown as a message.
                MessageBox.Show(e2.Message);
            }
        }

        /// <summary>
        /// データグリッドのコントロールの値が変更される時に実行される
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">EventArgsオブジェクト</param>
        private void dataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Commits a name edit as soon as the cell turns dirty, so CellValueChanged handles
            // column 0 while the user is still typing, not only when the cell is left.
            if (dataGridView1.CurrentCellAddress.X == 0 && dataGridView1.IsCurrentCellDirty)
            {
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// セル内容が入力される時に直ぐ一回送信
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">EventArgsオブジェクト</param>
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 1)
            {
                // Commits first so that Value holds the state after this click; read before the
                // commit, a check box cell still gives its previous state.
                this.dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                if ((bool)this.dataGridView1[e.ColumnIndex, e.RowIndex].Value)
                {
                    // Ticking PK ticks and locks NOT NULL, and clearing PK clears and unlocks it,
                    // even when NOT NULL had been ticked by hand.
                    this.dataGridView1[e.ColumnIndex + 1, e.RowIndex].Value = true;
                    this.dataGridView1[e.ColumnIndex + 1, e.RowIndex].ReadOnly = true;
                }
                else
                {
                    this.dataGridView1[e.ColumnIndex + 1, e.RowIndex].Value = false;
                    this.dataGridView1[e.ColumnIndex + 1, e.RowIndex].ReadOnly = false;
                }
            }
        }

        /// <summary>
        /// 編集コントロール表示時
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">EventArgsオブジェクト</param>
        private void dataGridView1_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (e.Control is DataGridViewComboBoxEditingControl)
            {
                DataGridView dgv = (DataGridView)sender;
                // Only the combo of the type column gets the handler, so choosing a type acts at
                // once rather than when the cell is left.
                if (dgv.CurrentCell.OwningColumn.Index == 3)
                {
                    this.dataGridViewComboBox = (DataGridViewComboBoxEditingControl)e.Control;
                    // The editor is kept in dataGridViewComboBox so dataGridView1_CellEndEdit can
                    // detach this handler again, leaving one attachment per edit session.
                    this.dataGridViewComboBox.SelectedIndexChanged += new EventHandler(dataGridView1_SelectedIndexChanged);
                }
            }
        }

        /// <summary>
        /// セル編集終了時に直ぐ送信
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">DataGridViewCellEventArgsオブジェクト</param>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (this.dataGridViewComboBox != null)
            {
                // A new delegate for the same method and target compares equal, so this removes
                // the one attached above; clearing the field makes later CellEndEdit calls on
                // other cells do nothing.
                this.dataGridViewComboBox.SelectedIndexChanged -= new EventHandler(dataGridView1_SelectedIndexChanged);
                this.dataGridViewComboBox = null;
            }
        }

        /// <summary>
        /// セル選択変更時に直ぐ送信
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">EventArgsオブジェクト</param>
        private void dataGridView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.dataGridView1.CurrentCell.OwningColumn.Index == 3)
            {
                int column = this.dataGridView1.CurrentCell.OwningColumn.Index;
                int row = this.dataGridView1.CurrentRow.Index;

                DataGridViewComboBoxEditingControl c = (DataGridViewComboBoxEditingControl)sender;
                // Writes the chosen type into the cell while the editor is still open, so later
                // length checks in CellValueChanged see the new type.
                this.dataGridView1[column, row].Value = c.SelectedItem.ToString();

                if (dataGridView1[column, row].Value != null)
                {
                    switch (dataGridView1[column, row].Value.ToString())
                    {
                        case "varchar":
                        case "char":
                        case "nvarchar":
                        case "nchar":
                        case "binary":
                        case "varbinary":
                        case "float":
                        case "sysname":
                            this.dataGridView1[column + 1, row].ReadOnly = false;
                            this.dataGridView1[column + 1, row].Style.BackColor = Color.White;
                            break;
                        default:
                            this.dataGridView1[column + 1, row].ReadOnly = true;
                            this.dataGridView1[column + 1, row].Style.BackColor = Color.LightGray;
                            // A type without a length locks and empties the length cell; the empty
                            // string raises CellValueChanged for column 4, which passes because
                            // such types accept any value. Switching between types that take a
                            // length keeps the old value, so varchar with MAX changed to nchar
                            // keeps MAX and the create button then rejects it.
                            this.dataGridView1[column + 1, row].Value = string.Empty;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 入力チェック
        /// </summary>
        /// <param name="DataTypeName">DataTypeName</param>
        /// <param name="value">値</param>
        private void CheckDataTypeFormat(string DataTypeName, string value)
        {
            // Ranges per type: sysname 1 to 256, char and binary 1 to 8000, varchar and varbinary
            // 1 to 8000 or MAX, nchar 1 to 4000, nvarchar 1 to 4000 or MAX, float 1 to 53. Any
            // other type accepts any value, empty included. A failure throws an Exception whose
            // message the callers show.
            switch (DataTypeName)
            {
                case "sysname":
                    if (!(this.IsBetweenNumber(value, 1, 256)))
                    {
                        throw new Exception("入力が不正です。");
                    }
                    break;
                case "char":
                case "binary":
                    if (!(this.IsBetweenNumber(value, 1, 8000)))
                    {
                        throw new Exception("入力が不正です。");
                    }
                    break;
                case "varbinary":
                case "varchar":
                    // Passes when either test does: varchar with MAX or 255 passes, with 0 or 8001
                    // fails.
                    if (!(this.IsStringAsMax(value)) && !(this.IsBetweenNumber(value, 1, 8000)))
                    {
                        throw new Exception("入力が不正です。");
                    }
                    break;
                case "nchar":
                    if (!(this.IsBetweenNumber(value, 1, 4000)))
                    {
                        throw new Exception("入力が不正です。");
                    }
                    break;
                case "nvarchar":
                    if (!(this.IsStringAsMax(value)) && !(this.IsBetweenNumber(value, 1, 4000)))
                    {
                        throw new Exception("入力が不正です。");
                    }
                    break;
                case "float":
                    if (!this.IsBetweenNumber(value, 1, 53))
                    {
                        throw new Exception("入力が不正です。");
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 入力データがMAXならtrue
        /// </summary>
        /// <param name="value">値</param>
        private bool IsStringAsMax(string value)
        {
            bool IsStringAsMax = false;

            // The value counts as MAX only when it is exactly three characters long and the
            // pattern matches in it, so max, Max and MAX pass while MAX followed by a space does
            // not.
            Regex regex = new Regex(@"[M|m][A|a][X|x]");
            MatchCollection collection = regex.Matches(value);

            if (collection.Count != 0 && value.Length == 3)
            { IsStringAsMax = true; }

            return IsStringAsMax;
        }

        /// <summary>
        /// 入力データが最大最小内ならtrue
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        private bool IsBetweenNumber(string value, int min, int max)
        {
            bool IsBetweenMinAndMax = false;

            try
            {
                // int.Parse throws on empty, non-numeric or out-of-int-range text, which the catch
                // turns into false. It does allow surrounding spaces and a sign, so " 50" passes
                // and is later copied into the SQL as typed. Both bounds are inclusive: for 1 to
                // 8000, 1 and 8000 pass and 0 fails.
                int i = int.Parse(value);
                if (min <= i && i <= max)
                { IsBetweenMinAndMax = true; }
            }
            catch
            {
                IsBetweenMinAndMax = false;
            }

            return IsBetweenMinAndMax;
        }
        #endregion
        #region ウィンドウズ フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableDefiner));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.btnExecute = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView1.GridColor = System.Drawing.Color.DodgerBlue;
            this.dataGridView1.Location = new System.Drawing.Point(12, 12);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 21;
            this.dataGridView1.Size = new System.Drawing.Size(664, 413);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            this.dataGridView1.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView1_EditingControlShowing);
            this.dataGridView1.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridView1_CurrentCellDirtyStateChanged);
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            // 
            // btnExecute
            // 
            this.btnExecute.Location = new System.Drawing.Point(601, 431);
            this.btnExecute.Name = "btnExecute";
            this.btnExecute.Size = new System.Drawing.Size(75, 23);
            this.btnExecute.TabIndex = 1;
            this.btnExecute.Text = "作　成";
            this.btnExecute.UseVisualStyleBackColor = true;
            this.btnExecute.Click += new System.EventHandler(this.btnExecute_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(13, 430);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "閉じる";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // TableDefiner
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(688, 466);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnExecute);
            this.Controls.Add(this.dataGridView1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TableDefiner";
            this.Text = "テーブルの作成";
            this.Load += new System.EventHandler(this.TableDefiner_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TableDefiner_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
