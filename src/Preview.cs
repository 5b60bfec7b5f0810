/*
 * Shows a DataTable in a grid while its parent Wizard is hidden. The constructor stores the table
 * and the parent, builds the controls, shows the form, which runs the Load handler that binds the
 * grid, and then hides the parent; whatever closes the form disposes it and shows the parent
 * again.
 */
using System;
using System.ComponentModel;
using System.Data;

using System.Windows.Forms;

namespace DataBaseExtractWizard
{
    /// <summary>
    /// インポートデータのプレビューダイアログ
    /// </summary>
    public class Preview : System.Windows.Forms.Form
    {
        #region パブリック メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="wizard">親画面</param>
        /// <param name="dt">DataTable</param>
        public Preview(Wizard wizard, DataTable dt)
        {
            this.parentForm = wizard;
            this.iDt = dt;
            InitializeComponent();
            // Show raises Load, so the grid is already bound when the parent is hidden.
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
        /// 閉じるボタン
        /// </summary>
        private System.Windows.Forms.Button btnClose;

        /// <summary>
        /// DataTable
        /// </summary>
        private DataTable iDt = new DataTable();

        /// <summary>
        /// 親画面
        /// </summary>
        private Wizard parentForm = new Wizard();

        #endregion

        #region プライベート メソッド

        /// <summary>
        /// プレビュー画面ロード
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void Preview_Load(object sender, System.EventArgs e)
        {
            // The grid is bound to the caller's DataTable itself, so edits made in the grid change
            // that table.
            this.dataGridView1.DataSource = this.iDt;
        }

        /// <summary>
        /// 閉じるボタンクリック
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            // The designer turns the control box off, so the title bar has no close button and
            // this button is provided to close the form.
            this.Close();
        }

        /// <summary>
        /// プレビュー画面クロージング
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void Preview_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            this.Dispose();
            // Brings back the parent hidden in the constructor, active and focused.
            this.parentForm.Show();
            this.parentForm.Activate();
            this.parentForm.Focus();
        }

        #endregion

        #region ウィンドウズ フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Preview));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(12, 32);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 21;
            this.dataGridView1.Size = new System.Drawing.Size(755, 451);
            this.dataGridView1.TabIndex = 0;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(692, 3);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "閉じる";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // Preview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(779, 495);
            this.ControlBox = false;
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.dataGridView1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Preview";
            this.Text = "インポートデータのプレビュー";
            this.Load += new System.EventHandler(this.Preview_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Preview_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
