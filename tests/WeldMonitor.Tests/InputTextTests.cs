/*
 * Checks that InputDouble and InputInteger turn away text that will not parse and keep the last
 * good text and value, while "-" or empty text gives a value of zero.
 */
using WeldMonitorCommonClasses.Model;
using Xunit;

namespace WeldMonitor.Tests
{
    public class InputTextTests
    {
        [Fact]
        public void RejectedTextKeepsTheNumberAndPartialEntriesGiveZero()
        {
            var bandwidth = new InputDouble();
            bandwidth.Text = "2500";
            bandwidth.Text = "2500k";
            Assert.Equal("2500", bandwidth.Text);
            Assert.Equal(2500, bandwidth.Value);
            bandwidth.Text = "-";
            Assert.Equal(0, bandwidth.Value);

            var count = new InputInteger();
            count.Text = "12";
            // A fraction is refused by the integer input, so the text and value stay at 12.
            count.Text = "12.5";
            Assert.Equal("12", count.Text);
            Assert.Equal(12, count.Value);
            count.Text = "";
            Assert.Equal(0, count.Value);
        }
    }
}
