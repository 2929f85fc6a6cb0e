/*
 * Checks the information label shown for a selected input, the combine step, and the native
 * reader's position. Test files come from SegyFiles, and xUnit calls Dispose after each test to
 * delete them.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Combine_Segy;
using Xunit;

public unsafe class InformationTests : IDisposable
{
	public void Dispose()
	{
		SegyFiles.DeleteAll();
	}

	private static double Value(string text, string name)
	{
		// Asserting the match names the missing field and shows the whole label instead of failing
		// inside the parse.
		Match match = Regex.Match(text, name + @": (\S+)");
		Assert.True(match.Success, name + " missing in: " + text);
		return double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
	}

	[Fact]
	public void SelectingAnInputShowsItsParametersAndStatistics()
	{
		string input = SegyFiles.Write(true, 1, 4000, new[] { 1f, 2f, 3f, 4f }, new[] { -1f, 0f, 5f, 2f });
		using (Form1 form = new Form1())
		{
			form.inputList.Items.Add(input);
			form.inputList.SelectedIndex = 0;
			string text = form.infoLabel.Text;
			Assert.Equal(2, Value(text, "Traces"));
			Assert.Equal(4, Value(text, "Samples per trace"));
			Assert.Equal(1, Value(text, "Format code"));
			// A 4000-microsecond interval is 4 ms, so Nyquist is 1 / (2 × 0.004) = 125 Hz.
			Assert.Equal(4.0, Value(text, "Sample interval"), 9);
			Assert.Equal(125.0, Value(text, "Nyquist"), 9);
			Assert.Equal(62.5, Value(text, "Low frequency"), 9);
			Assert.Equal(125.0, Value(text, "High frequency"), 9);
			Assert.Equal(-1.0, Value(text, "Minimum"));
			Assert.Equal(5.0, Value(text, "Maximum"));
			Assert.Equal(2.0, Value(text, "Mean"));
			// The eight samples sum to 16, mean 2; squared deviations sum to 28, and 28 / 8 = 3.5
			// gives the population standard deviation.
			Assert.Equal(Math.Sqrt(3.5), Value(text, "Standard deviation"), 9);
			string output = SegyFiles.TempPath();
			form.outputBox.Text = output;
			form.combineButton_Click(null, EventArgs.Empty);
			Assert.Equal("Wrote 2 traces to " + output + ".", form.statusLabel.Text);
		}
	}

	[Fact]
	public void WithTheBandPassTickedTheFrequenciesAreTheBands()
	{
		string input = SegyFiles.Write(false, 5, 2000, new[] { 1f, 2f, 3f, 4f, 5f, 6f, 7f, 8f });
		using (Form1 form = new Form1())
		{
			form.bandPassBox.Checked = true;
			form.lowBox.Text = "20";
			form.highBox.Text = "80";
			form.inputList.Items.Add(input);
			form.inputList.SelectedIndex = 0;
			Assert.Equal(20.0, Value(form.infoLabel.Text, "Low frequency"));
			Assert.Equal(80.0, Value(form.infoLabel.Text, "High frequency"));
			form.lowBox.Text = "low";
			// Clearing the selection first makes reselecting index 0 a real change, so the label
			// is rebuilt and shows the bad low frequency.
			form.inputList.SelectedIndex = -1;
			form.inputList.SelectedIndex = 0;
			Assert.Equal("Low frequency is not a number: 'low'.", form.infoLabel.Text);
		}
	}

	[Fact]
	public void StatisticsLeaveTheReadingPositionWhereItWas()
	{
		string path = SegyFiles.Write(true, 1, 2000, new[] { 1f, 2f }, new[] { 3f, 4f }, new[] { 5f, 6f });
		CSegyFileIn* input = (CSegyFileIn*)Module1.NewZeroed(616u);
		IntPtr name = Marshal.StringToHGlobalAnsi(path);
		Assert.True(Module1.OpenInput(input, (sbyte*)name.ToPointer()));
		Marshal.FreeHGlobal(name);
		CSegyTrace* trace = (CSegyTrace*)Module1.NewZeroed(96u);
		Module1.GetTrace(input, trace, 0);
		// The six samples 1 to 6 across all traces average 3.5.
		Assert.Equal(3.5, Module1.GetStatisticMean(input));
		// Getting trace 1 here (sequence 101, second sample 4) shows that index -1 carries on from
		// after trace 0, where the statistics scan left the position.
		Module1.GetTrace(input, trace, -1);
		Assert.Equal(101, *(int*)(uint)(*(int*)((long)trace + 8L)));
		Assert.Equal(4f, ((float*)(uint)(*(int*)((long)trace + 24L)))[1]);
		Module1.ReleaseBuffers(trace);
		Module1.delete(trace);
		Module1.CloseSegyFile((CSegyFile*)input);
	}
}
