/*
 * Drives the Wizard form end to end: it fills in the connection fields, starts an import into the
 * missing table "Fruits", accepts the prompt, fills in the TableDefiner grid that opens, creates
 * the table, and runs the import again. Message boxes are answered by a polling timer that is
 * armed before each click, because the click does not return while a modal box is open.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace DataBaseExtractWizard.Tests
{
    /// <summary>
    /// 無いテーブルへのインポートからテーブルの作成ダイアログを開き、テーブルを作ってインポートするテスト
    /// </summary>
    [Collection("SqlServer")]
    public class TableDefinerTests
    {
        private readonly SqlServerFixture server;

        public TableDefinerTests(SqlServerFixture server)
        {
            this.server = server;
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches child controls recursively and takes the first match; an unknown name
            // throws because the array is empty.
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// 次に開くメッセージボックスに answer で答えます (MessageBox.Show はテストを止めるため)。
        /// </summary>
        private static void AnswerNextMessageBox(DialogResult answer)
        {
            // A Windows Forms timer ticks on the UI thread's message loop, and the modal box keeps
            // that loop running, so the handler can close the box while the click is still
            // blocked; it therefore has to be started before the click.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (box != null)
                {
                    timer.Stop();
                    // Setting DialogResult on the modal form closes it with that answer, and the
                    // timer stops so it does not answer later boxes.
                    box.DialogResult = answer;
                }
            };
            timer.Start();
        }

        [Fact]
        public void CreatesTheMissingTableFromTheWizardThenImports()
        {
            string csv = CsvManagerTests.WriteCsv("Id,Name\r\n1,りんご\r\n2,みかん\r\n", Encoding.UTF8);
            using (var wizard = new Wizard())
            {
                wizard.Show();
                Find<ComboBox>(wizard, "cbServerList").Text = this.server.Server;
                Find<TextBox>(wizard, "txtUserId").Text = SqlServerFixture.User;
                Find<TextBox>(wizard, "txtPassword").Text = SqlServerFixture.Password;
                Find<ComboBox>(wizard, "cbDatabaseList").Text = SqlServerFixture.Database;
                Find<Button>(wizard, "btnCommitDataBase").PerformClick();
                Find<ComboBox>(wizard, "cbTableList").Text = "Fruits";
                Find<Label>(wizard, "lblFilePath").Text = csv;

                AnswerNextMessageBox(DialogResult.Yes);
                Find<Button>(wizard, "btnExecute").PerformClick();

                // Exactly one TableDefiner must be open, and Single throws otherwise.
                TableDefiner definer = Application.OpenForms.OfType<TableDefiner>().Single();
                DataGridView grid = Find<DataGridView>(definer, "dataGridView1");
                // Indexing is grid[column, row]: column 0 holds the names read from the CSV
                // header, one row per CSV column.
                Assert.Equal("Id", grid[0, 0].Value);
                Assert.Equal("Name", grid[0, 1].Value);
                // Sets the check values in columns 1 and 2 and the type "int" in column 3 for the
                // Id row.
                grid[1, 0].Value = true;
                grid[2, 0].Value = true;
                grid[3, 0].Value = "int";
                // 型を選んでから名称を入力し直すと、その型のデータ長が入力できるようになります。
                grid[3, 1].Value = "nvarchar";
                grid[0, 1].Value = "Name";
                // Column 4 is the data length of the Name row; BeginEdit returning true shows that
                // the cell accepts input after the type was chosen.
                grid.CurrentCell = grid[4, 1];
                Assert.True(grid.BeginEdit(false));
                grid.EditingControl.Text = "50";
                grid.EndEdit();
                AnswerNextMessageBox(DialogResult.OK);
                Find<Button>(definer, "btnExecute").PerformClick();

                // The definer's Execute must have created the table before the wizard's second
                // Execute imports into it.
                Assert.Contains("Fruits", new DataBaseManager().GetTableListByConnetionString(this.server.ConnectionString));
                AnswerNextMessageBox(DialogResult.OK);
                Find<Button>(wizard, "btnExecute").PerformClick();
            }

            // Checked after the wizard is disposed, with the fixture's own connection.
            Assert.Equal("みかん", this.server.Query("SELECT Name FROM Fruits WHERE Id = 2").Rows[0][0]);
        }
    }
}
