/*
 * Checks the form's title and that the device list shows Kindle 2/3, Kindle and Kindle DX in that
 * order, with the first one selected.
 */
using System.Windows.Forms;
using Xunit;

namespace Otamangle.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainFormListsTheThreeDevicesWithKindle23Selected()
        {
            Ui.Run(form =>
            {
                Assert.Equal("Otamangle (Beta 4.2)", form.Text);
                var devices = form.Find<ComboBox>("cmbDevices");
                Assert.Equal(new[] { "Kindle 2/3", "Kindle", "Kindle DX" }, new[] { devices.Items[0].ToString(), devices.Items[1].ToString(), devices.Items[2].ToString() });
                Assert.Equal(0, devices.SelectedIndex);
            });
        }
    }
}
