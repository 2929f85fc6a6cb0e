/*
 * Drives Form1 as a user would. Each test fills the input list and output box, calls the combine
 * click handler and checks the status label, then reads the result back through the SegyFiles
 * helper. xUnit makes a new CombineTests for every test and disposes it afterwards, so the files
 * each test wrote are deleted before the next test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Combine_Segy;
using Xunit;

public class CombineTests : IDisposable
{
	public void Dispose()
	{
		SegyFiles.DeleteAll();
	}

	/// <summary>
	/// Adds to the input list without clearing it, so a form used for several calls must be cleared
	/// in between.
	/// </summary>
	private static string Combine(Form1 form, string output, params string[] inputs)
	{
		form.inputList.Items.AddRange(inputs);
		form.outputBox.Text = output;
		form.combineButton_Click(null, EventArgs.Empty);
		return form.statusLabel.Text;
	}

	[Fact]
	public void CombinesEveryTraceInListOrderWithTheFirstInputsHeader()
	{
		string first = SegyFiles.Write(true, 1, 2000, new[] { 1.5f, -2.25f, 0f, 100f }, new[] { -0.125f, 3f, 7f, -8f });
		string second = SegyFiles.Write(false, 3, 2000, new[] { 1f, -2f, 300f, -32768f }, new[] { 4f, 5f, 6f, 7f }, new[] { -1f, 0f, 1f, 2f });
		string output = SegyFiles.TempPath();
		using (Form1 form = new Form1())
		{
			// The count is the sum of both inputs' traces: 2 + 3 = 5.
			Assert.Equal("Wrote 5 traces to " + output + ".", Combine(form, output, first, second));
		}
		List<int> sequence;
		List<float[]> traces;
		// The output keeps the first input's 3600-byte header and its byte order, even though the
		// second input differs.
		byte[] header = SegyFiles.Read(output, true, 1, out sequence, out traces);
		Assert.Equal(SegyFiles.Slice(File.ReadAllBytes(first), 0, 3600), header);
		// Sequence numbers run on from the output's count, not from each input's own numbering.
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, sequence);
		Assert.Equal(new[] { 1.5f, -2.25f, 0f, 100f }, traces[0]);
		Assert.Equal(new[] { -0.125f, 3f, 7f, -8f }, traces[1]);
		Assert.Equal(new[] { 1f, -2f, 300f, -32768f }, traces[2]);
		Assert.Equal(new[] { -1f, 0f, 1f, 2f }, traces[4]);
		// The second input is little-endian: its first trace's X coordinate (bytes 181-184) is
		// turned big-endian with the rest of the header.
		Assert.Equal(new byte[] { 0, 0, 0, 100 }, SegyFiles.Slice(File.ReadAllBytes(output), 3600 + 2 * 256 + 180, 4));
	}

	/// <summary>
	/// 200 samples at 2 ms: bins are 2.5 Hz apart, so 5 Hz and 30 Hz fall on bins exactly.
	/// </summary>
	[Fact]
	public void BandPassKeepsThePassBandAndRemovesTheStopBand()
	{
		float[] mixed = new float[200];
		float[] kept = new float[200];
		for (int i = 0; i < 200; i++)
		{
			double time = i * 0.002;
			kept[i] = (float)Math.Sin(2.0 * Math.PI * 30.0 * time);
			mixed[i] = kept[i] + (float)Math.Sin(2.0 * Math.PI * 5.0 * time);
		}
		string input = SegyFiles.Write(true, 5, 2000, mixed);
		string output = SegyFiles.TempPath();
		using (Form1 form = new Form1())
		{
			// Bins are 1 / (200 × 0.002) = 2.5 Hz apart. 5 Hz lies below the 10 Hz edge and gets
			// gain 0. 30 Hz lies above 10 + 5 and below 60 - 5, so it passes with gain 1.
			form.bandPassBox.Checked = true;
			form.lowBox.Text = "10";
			form.highBox.Text = "60";
			form.taperBox.Text = "5";
			Combine(form, output, input);
		}
		List<int> sequence;
		List<float[]> traces;
		SegyFiles.Read(output, true, 5, out sequence, out traces);
		for (int i = 0; i < 200; i++)
		{
			// Compared to 4 decimal places, which allows for float rounding through the
			// transforms.
			Assert.Equal(kept[i], traces[0][i], 4);
		}
	}

	[Fact]
	public void ScaleMultipliesEverySample()
	{
		string input = SegyFiles.Write(false, 2, 1000, new[] { 2f, -4f, 10f, 0f });
		string output = SegyFiles.TempPath();
		using (Form1 form = new Form1())
		{
			form.scaleBox.Checked = true;
			form.factorBox.Text = "2.5";
			Combine(form, output, input);
		}
		List<int> sequence;
		List<float[]> traces;
		SegyFiles.Read(output, false, 2, out sequence, out traces);
		// Each sample is multiplied by 2.5.
		Assert.Equal(new[] { 5f, -10f, 25f, 0f }, traces[0]);
	}

	[Fact]
	public void MistakesEndInAMessage()
	{
		string four = SegyFiles.Write(true, 1, 2000, new[] { 1f, 2f, 3f, 4f });
		string three = SegyFiles.Write(true, 1, 2000, new[] { 1f, 2f, 3f });
		string output = SegyFiles.TempPath();
		string missing = SegyFiles.TempPath();
		using (Form1 form = new Form1())
		{
			Assert.Equal("Add at least one input file.", Combine(form, output));
			// An output name of only whitespace counts as no name.
			Assert.Equal("Choose an output file name.", Combine(form, " ", four));
			form.inputList.Items.Clear();
			// The path was never written, so opening it fails.
			Assert.Equal("Cannot open " + missing + ".", Combine(form, output, four, missing));
			form.inputList.Items.Clear();
			// A sample count that differs from the first input's stops the combine.
			Assert.Equal(three + " has 3 samples per trace, the first input 4.", Combine(form, output, four, three));
			form.inputList.Items.Clear();
			form.scaleBox.Checked = true;
			form.factorBox.Text = "two";
			Assert.Equal("Scale factor is not a number: 'two'.", Combine(form, output, four));
		}
		// No failing call leaves an output file behind.
		Assert.False(File.Exists(output));
	}
}
