/*
 * Checks that opening the Wizard preselects the system default code page in the encoding list;
 * this file also turns off parallel test runs for the whole assembly.
 */
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataBaseExtractWizard.Tests
{
    /// <summary>
    /// ウィザード画面のテスト
    /// </summary>
    public class WizardTests
    {
        [Fact]
        public void LoadSelectsTheDefaultCodePage()
        {
            using (Wizard wizard = new Wizard())
            {
                // Show raises the form's Load event, where the list is filled and selected.
                wizard.Show();
                ComboBox cbEncodingList = (ComboBox)wizard.Controls.Find("cbEncodingList", true)[0];

                Assert.Equal(Encoding.Default.CodePage.ToString(), cbEncodingList.SelectedValue);
            }
        }
    }
}
