/*
 * Shows the main window, checks its title and help button, then clicks help and expects exactly
 * one owned, visible help window with the combining text.
 */
using System.Linq;
using Combine_Segy;
using Xunit;

public class StartTests
{
	[Fact]
	public void WindowOpensAndHelpShowsItsText()
	{
		using (Form1 form = new Form1())
		{
			form.Show();
			Assert.Equal("Combine SEG-Y files", form.Text);
			Assert.Contains(form.helpButton, form.Controls.Cast<System.Windows.Forms.Control>());
			form.helpButton.PerformClick();
			helpbox help = Assert.IsType<helpbox>(Assert.Single(form.OwnedForms));
			Assert.Contains("Combine writes the first input's file header", help.helpLabel.Text);
			Assert.True(help.Visible);
		}
	}
}
