/*
 * Keeps an ordered list of SEG-Y paths, an output name and optional band-pass and scaling
 * settings, and copies every trace of every input, in list order, into one output file. Each
 * handler opens its own native file objects and closes them before it returns, so the form keeps
 * no file state between clicks. Combining and showing a file's details both open inputs through
 * OpenInputFile, so the band-pass and scale fields apply to both. The coordinates group converts a
 * WGS84 position to a UTM or UPS grid and follows a geodesic from it.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using GeographicLib;

namespace Combine_Segy
{
	/// <summary>
	/// The main window: combines SEG-Y files (optionally band-passed and scaled), shows the
	/// selected input's parameters and statistics, and converts a position to UTM/UPS with the end
	/// point of a geodesic from it.
	/// </summary>
	public unsafe class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		///  Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// List order is the combine order: the first item supplies the output file header and the
		/// samples-per-trace count that every other input must match.
		/// </summary>
		internal System.Windows.Forms.ListBox inputList;
		internal System.Windows.Forms.Button addButton;
		internal System.Windows.Forms.Button removeButton;
		internal System.Windows.Forms.TextBox outputBox;
		internal System.Windows.Forms.Button saveAsButton;
		internal System.Windows.Forms.CheckBox bandPassBox;
		internal System.Windows.Forms.TextBox lowBox;
		internal System.Windows.Forms.TextBox highBox;
		internal System.Windows.Forms.TextBox taperBox;
		internal System.Windows.Forms.CheckBox scaleBox;
		internal System.Windows.Forms.TextBox factorBox;
		internal System.Windows.Forms.Button combineButton;
		internal System.Windows.Forms.Button helpButton;
		internal System.Windows.Forms.Label statusLabel;
		internal System.Windows.Forms.Label infoLabel;
		internal System.Windows.Forms.GroupBox coordinatesGroup;
		internal System.Windows.Forms.TextBox latitudeBox;
		internal System.Windows.Forms.TextBox longitudeBox;
		internal System.Windows.Forms.TextBox azimuthBox;
		internal System.Windows.Forms.TextBox distanceBox;
		internal System.Windows.Forms.Button computeButton;
		internal System.Windows.Forms.Label coordinatesLabel;

		public Form1()
		{
			bool initialized = false;
			try
			{
				InitializeComponent();
				initialized = true;
			}
			finally
			{
				// If InitializeComponent throws, the partly built form is disposed before the
				// exception leaves the constructor.
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		///  Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		///  Required method for Designer support - do not modify
		///  the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.inputList = new System.Windows.Forms.ListBox();
			this.addButton = new System.Windows.Forms.Button();
			this.removeButton = new System.Windows.Forms.Button();
			this.outputBox = new System.Windows.Forms.TextBox();
			this.saveAsButton = new System.Windows.Forms.Button();
			this.bandPassBox = new System.Windows.Forms.CheckBox();
			this.lowBox = new System.Windows.Forms.TextBox();
			this.highBox = new System.Windows.Forms.TextBox();
			this.taperBox = new System.Windows.Forms.TextBox();
			this.scaleBox = new System.Windows.Forms.CheckBox();
			this.factorBox = new System.Windows.Forms.TextBox();
			this.combineButton = new System.Windows.Forms.Button();
			this.helpButton = new System.Windows.Forms.Button();
			this.statusLabel = new System.Windows.Forms.Label();
			this.infoLabel = new System.Windows.Forms.Label();
			this.coordinatesGroup = new System.Windows.Forms.GroupBox();
			this.latitudeBox = new System.Windows.Forms.TextBox();
			this.longitudeBox = new System.Windows.Forms.TextBox();
			this.azimuthBox = new System.Windows.Forms.TextBox();
			this.distanceBox = new System.Windows.Forms.TextBox();
			this.computeButton = new System.Windows.Forms.Button();
			this.coordinatesLabel = new System.Windows.Forms.Label();
			this.coordinatesGroup.SuspendLayout();
			this.SuspendLayout();
			this.Controls.Add(NewLabel("Input SEG-Y files, combined in this order:", 12, 12, 300));
			this.inputList.Location = new System.Drawing.Point(12, 32);
			this.inputList.Size = new System.Drawing.Size(400, 108);
			this.inputList.SelectedIndexChanged += new System.EventHandler(this.inputList_SelectedIndexChanged);
			this.addButton.Location = new System.Drawing.Point(420, 32);
			this.addButton.Size = new System.Drawing.Size(90, 25);
			this.addButton.Text = "Add...";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			this.removeButton.Location = new System.Drawing.Point(420, 62);
			this.removeButton.Size = new System.Drawing.Size(90, 25);
			this.removeButton.Text = "Remove";
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			this.helpButton.Location = new System.Drawing.Point(520, 32);
			this.helpButton.Size = new System.Drawing.Size(90, 25);
			this.helpButton.Text = "Help";
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			this.Controls.Add(NewLabel("Output file:", 12, 152, 80));
			this.outputBox.Location = new System.Drawing.Point(95, 149);
			this.outputBox.Size = new System.Drawing.Size(317, 20);
			this.saveAsButton.Location = new System.Drawing.Point(420, 147);
			this.saveAsButton.Size = new System.Drawing.Size(90, 25);
			this.saveAsButton.Text = "Save as...";
			this.saveAsButton.Click += new System.EventHandler(this.saveAsButton_Click);
			this.bandPassBox.Location = new System.Drawing.Point(12, 180);
			this.bandPassBox.Size = new System.Drawing.Size(110, 20);
			this.bandPassBox.Text = "Band-pass (Hz)";
			this.Controls.Add(NewLabel("low", 125, 183, 30));
			this.lowBox.Location = new System.Drawing.Point(155, 180);
			this.lowBox.Size = new System.Drawing.Size(50, 20);
			this.lowBox.Text = "10";
			this.Controls.Add(NewLabel("high", 215, 183, 35));
			this.highBox.Location = new System.Drawing.Point(250, 180);
			this.highBox.Size = new System.Drawing.Size(50, 20);
			this.highBox.Text = "60";
			this.Controls.Add(NewLabel("taper", 310, 183, 40));
			this.taperBox.Location = new System.Drawing.Point(350, 180);
			this.taperBox.Size = new System.Drawing.Size(50, 20);
			this.taperBox.Text = "5";
			this.scaleBox.Location = new System.Drawing.Point(12, 208);
			this.scaleBox.Size = new System.Drawing.Size(110, 20);
			this.scaleBox.Text = "Scale by";
			this.factorBox.Location = new System.Drawing.Point(155, 208);
			this.factorBox.Size = new System.Drawing.Size(50, 20);
			this.factorBox.Text = "1";
			this.combineButton.Location = new System.Drawing.Point(420, 205);
			this.combineButton.Size = new System.Drawing.Size(90, 25);
			this.combineButton.Text = "Combine";
			this.combineButton.Click += new System.EventHandler(this.combineButton_Click);
			this.statusLabel.Location = new System.Drawing.Point(12, 238);
			this.statusLabel.Size = new System.Drawing.Size(600, 20);
			this.infoLabel.Location = new System.Drawing.Point(12, 262);
			this.infoLabel.Size = new System.Drawing.Size(600, 120);
			this.coordinatesGroup.Location = new System.Drawing.Point(12, 388);
			this.coordinatesGroup.Size = new System.Drawing.Size(600, 130);
			this.coordinatesGroup.Text = "Coordinates (WGS84)";
			this.coordinatesGroup.Controls.Add(NewLabel("Latitude", 10, 22, 60));
			this.latitudeBox.Location = new System.Drawing.Point(70, 19);
			this.latitudeBox.Size = new System.Drawing.Size(80, 20);
			this.coordinatesGroup.Controls.Add(NewLabel("Longitude", 160, 22, 60));
			this.longitudeBox.Location = new System.Drawing.Point(220, 19);
			this.longitudeBox.Size = new System.Drawing.Size(80, 20);
			this.coordinatesGroup.Controls.Add(NewLabel("Azimuth", 310, 22, 55));
			this.azimuthBox.Location = new System.Drawing.Point(365, 19);
			this.azimuthBox.Size = new System.Drawing.Size(60, 20);
			this.azimuthBox.Text = "0";
			this.coordinatesGroup.Controls.Add(NewLabel("Distance (m)", 10, 50, 75));
			this.distanceBox.Location = new System.Drawing.Point(90, 47);
			this.distanceBox.Size = new System.Drawing.Size(90, 20);
			this.distanceBox.Text = "0";
			this.computeButton.Location = new System.Drawing.Point(440, 17);
			this.computeButton.Size = new System.Drawing.Size(90, 25);
			this.computeButton.Text = "Compute";
			this.computeButton.Click += new System.EventHandler(this.computeButton_Click);
			this.coordinatesLabel.Location = new System.Drawing.Point(10, 75);
			this.coordinatesLabel.Size = new System.Drawing.Size(580, 50);
			this.coordinatesGroup.Controls.Add(this.latitudeBox);
			this.coordinatesGroup.Controls.Add(this.longitudeBox);
			this.coordinatesGroup.Controls.Add(this.azimuthBox);
			this.coordinatesGroup.Controls.Add(this.distanceBox);
			this.coordinatesGroup.Controls.Add(this.computeButton);
			this.coordinatesGroup.Controls.Add(this.coordinatesLabel);
			this.Controls.Add(this.inputList);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.removeButton);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.outputBox);
			this.Controls.Add(this.saveAsButton);
			this.Controls.Add(this.bandPassBox);
			this.Controls.Add(this.lowBox);
			this.Controls.Add(this.highBox);
			this.Controls.Add(this.taperBox);
			this.Controls.Add(this.scaleBox);
			this.Controls.Add(this.factorBox);
			this.Controls.Add(this.combineButton);
			this.Controls.Add(this.statusLabel);
			this.Controls.Add(this.infoLabel);
			this.Controls.Add(this.coordinatesGroup);
			this.ClientSize = new System.Drawing.Size(624, 530);
			this.Text = "Combine SEG-Y files";
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.coordinatesGroup.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Labels made here go straight into a Controls collection and are not kept in fields, so
		/// nothing refers to them afterwards; the height is always 18.
		/// </summary>
		private static System.Windows.Forms.Label NewLabel(string text, int x, int y, int width)
		{
			System.Windows.Forms.Label label = new System.Windows.Forms.Label();
			label.Text = text;
			label.Location = new System.Drawing.Point(x, y);
			label.Size = new System.Drawing.Size(width, 18);
			return label;
		}

		internal void helpButton_Click(object sender, EventArgs e)
		{
			// Each click creates a new window and shows it modeless, with this form as its owner.
			new helpbox().Show(this);
		}

		internal void addButton_Click(object sender, EventArgs e)
		{
			using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
			{
				dialog.Multiselect = true;
				dialog.Filter = "SEG-Y files (*.sgy;*.segy)|*.sgy;*.segy|All files (*.*)|*.*";
				if (dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
				{
					// The selected files are appended after the existing items, and nothing stops
					// a path from being added twice.
					this.inputList.Items.AddRange(dialog.FileNames);
				}
			}
		}

		internal void removeButton_Click(object sender, EventArgs e)
		{
			// With no selection SelectedIndex is -1 and nothing is removed; one click removes at
			// most one item.
			if (this.inputList.SelectedIndex >= 0)
			{
				this.inputList.Items.RemoveAt(this.inputList.SelectedIndex);
			}
		}

		internal void saveAsButton_Click(object sender, EventArgs e)
		{
			using (System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog())
			{
				dialog.Filter = "SEG-Y files (*.sgy;*.segy)|*.sgy;*.segy|All files (*.*)|*.*";
				if (dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
				{
					this.outputBox.Text = dialog.FileName;
				}
			}
		}

		/// <summary>
		/// Reads a field as a number, or says in message which field is not one.
		/// </summary>
		private static bool TryReadNumber(System.Windows.Forms.TextBox box, string name, out double value, ref string message)
		{
			// The invariant culture means a dot is always the decimal separator, whatever the
			// system locale; Float also accepts surrounding spaces, a sign and an exponent, so "
			// 1e3 " reads as 1000. Empty text fails.
			if (double.TryParse(box.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return true;
			}
			message = name + " is not a number: '" + box.Text + "'.";
			return false;
		}

		/// <summary>
		/// Opens an input with the band-pass and scaling ticked in the window; null, with message
		/// set, when a field is not a number or the file does not open.
		/// </summary>
		private CSegyFileIn* OpenInputFile(string path, ref string message)
		{
			double low = 0.0;
			double high = 0.0;
			double taper = 0.0;
			double factor = 1.0;
			// The || stops at the first field that is not a number, so the message names only that
			// field; when the box is unticked its fields are never read and keep 0.
			if (this.bandPassBox.Checked && (!TryReadNumber(this.lowBox, "Low frequency", out low, ref message) || !TryReadNumber(this.highBox, "High frequency", out high, ref message) || !TryReadNumber(this.taperBox, "Taper", out taper, ref message)))
			{
				return null;
			}
			if (this.scaleBox.Checked && !TryReadNumber(this.factorBox, "Scale factor", out factor, ref message))
			{
				return null;
			}
			// A zeroed 616-byte block holds the input object, and OpenInput fills it from the
			// file.
			CSegyFileIn* input = (CSegyFileIn*)Module1.NewZeroed(616u);
			IntPtr name = Marshal.StringToHGlobalAnsi(path);
			bool opened = Module1.OpenInput(input, (sbyte*)name.ToPointer());
			Marshal.FreeHGlobal(name);
			if (!opened)
			{
				// The object is closed even though the open failed, and null tells the caller it
				// owns nothing.
				Module1.CloseSegyFile((CSegyFile*)input);
				message = "Cannot open " + path + ".";
				return null;
			}
			// Scaling is set even when unticked, with false and the default factor 1.0, but the
			// filter band is set only when band-pass is ticked.
			Module1.SetScaling(input, this.scaleBox.Checked, factor);
			if (this.bandPassBox.Checked)
			{
				Module1.SetInputFilterBand(input, low, high, taper);
			}
			return input;
		}

		internal void combineButton_Click(object sender, EventArgs e)
		{
			// Trimming makes a name of only spaces count as empty.
			string output = this.outputBox.Text.Trim();
			if (this.inputList.Items.Count == 0)
			{
				this.statusLabel.Text = "Add at least one input file.";
				return;
			}
			if (output.Length == 0)
			{
				this.statusLabel.Text = "Choose an output file name.";
				return;
			}
			string message = null;
			// The entries start null and the finally closes only the ones that are not null, so a
			// return after k opens closes exactly those k files.
			CSegyFileIn*[] inputs = new CSegyFileIn*[this.inputList.Items.Count];
			try
			{
				for (int i = 0; i < inputs.Length; i++)
				{
					string path = (string)this.inputList.Items[i];
					inputs[i] = OpenInputFile(path, ref message);
					if (inputs[i] == null)
					{
						return;
					}
					short samples = Module1.GetSamplesPerTrace((CSegyFile*)inputs[i]);
					// Each input is compared with the first, which also checks the first against
					// itself; a first input with 1500 samples and a second with 2000 stops here
					// before anything is written.
					short first = Module1.GetSamplesPerTrace((CSegyFile*)inputs[0]);
					if (samples != first)
					{
						message = path + " has " + samples + " samples per trace, the first input " + first + ".";
						return;
					}
				}
				// The output is created only after every input has opened and passed the check, so
				// a bad input leaves no output file.
				CSegyFileOut* file = (CSegyFileOut*)Module1.NewZeroed(504u);
				IntPtr name = Marshal.StringToHGlobalAnsi(output);
				bool opened = Module1.OpenOutput(file, (sbyte*)name.ToPointer());
				Marshal.FreeHGlobal(name);
				if (!opened)
				{
					Module1.CloseSegyFile((CSegyFile*)file);
					message = "Cannot create " + output + ".";
					return;
				}
				Module1.WriteFileHeader(file, inputs[0]);
				// One 96-byte trace object is reused for every trace and released once after the
				// loop.
				CSegyTrace* trace = (CSegyTrace*)Module1.NewZeroed(96u);
				foreach (CSegyFileIn* input in inputs)
				{
					uint count = Module1.GetTraceCount((CSegyFile*)input);
					// Traces go out in list order and then in file order; inputs of 100 and 250
					// traces give 350 output traces.
					for (int t = 0; t < count; t++)
					{
						Module1.GetTrace(input, trace, t);
						Module1.WriteTrace(file, trace);
					}
				}
				Module1.ReleaseBuffers(trace);
				Module1.delete(trace);
				// The count is read before CloseSegyFile, which comes next.
				message = "Wrote " + Module1.GetTraceCount((CSegyFile*)file) + " traces to " + output + ".";
				Module1.CloseSegyFile((CSegyFile*)file);
			}
			finally
			{
				foreach (CSegyFileIn* input in inputs)
				{
					if (input != null)
					{
						Module1.CloseSegyFile((CSegyFile*)input);
					}
				}
				// Every exit path, early returns included, ends here; a null message leaves the
				// label empty.
				this.statusLabel.Text = message;
			}
		}

		internal void inputList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Removing the selected item clears the selection and lands here with -1, so the last
			// details stay shown.
			if (this.inputList.SelectedIndex < 0)
			{
				return;
			}
			string message = null;
			// The file is opened with the current band-pass and scale fields, so the statistics
			// reflect them, and a bad ticked field shows its message instead.
			CSegyFileIn* input = OpenInputFile((string)this.inputList.SelectedItem, ref message);
			if (input == null)
			{
				this.infoLabel.Text = message;
				return;
			}
			// The interval is multiplied by 1000 to show milliseconds, so 0.002 is shown as 2 ms.
			this.infoLabel.Text = string.Format(CultureInfo.InvariantCulture,
				"Traces: {0}   Samples per trace: {1}   Format code: {2}\nSample interval: {3} ms   Nyquist: {4} Hz\nLow frequency: {5} Hz   High frequency: {6} Hz\nMinimum: {7}   Maximum: {8}\nMean: {9}   Standard deviation: {10}",
				Module1.GetTraceCount((CSegyFile*)input), Module1.GetSamplesPerTrace((CSegyFile*)input), Module1.GetDataFormatCode((CSegyFile*)input),
				Module1.GetSampleInterval(input) * 1000.0, Module1.GetNyquist(input), Module1.GetLowFrequency(input), Module1.GetHighFrequency(input),
				Module1.GetStatisticMinimum(input), Module1.GetStatisticMaximum(input), Module1.GetStatisticMean(input), Module1.GetStatisticDeviation(input));
			// The file is closed at once, and each new selection opens it again.
			Module1.CloseSegyFile((CSegyFile*)input);
		}

		internal void computeButton_Click(object sender, EventArgs e)
		{
			string message = null;
			double latitude;
			double longitude;
			double azimuth;
			double distance;
			// Only the first field that is not a number is reported; longitude gets no range check
			// because ForwardUtmUps normalizes it.
			if (!TryReadNumber(this.latitudeBox, "Latitude", out latitude, ref message) || !TryReadNumber(this.longitudeBox, "Longitude", out longitude, ref message) || !TryReadNumber(this.azimuthBox, "Azimuth", out azimuth, ref message) || !TryReadNumber(this.distanceBox, "Distance", out distance, ref message))
			{
				this.coordinatesLabel.Text = message;
				return;
			}
			if (latitude < -90.0 || latitude > 90.0)
			{
				this.coordinatesLabel.Text = "Latitude must lie between -90 and 90 degrees.";
				return;
			}
			bool northp;
			double x;
			double y;
			// Zone 0 means UPS, and northp is set from latitude >= 0. Latitude 52 with longitude 5
			// gives floor(185 / 6) + 1 = 31, shown as "UTM zone 31N".
			int zone = Module1.ForwardUtmUps(latitude, longitude, &northp, &x, &y);
			string grid = (zone != 0) ? ("UTM zone " + zone + (northp ? "N" : "S")) : ("UPS " + (northp ? "N" : "S"));
			Geodesic geodesic;
			GeodesicLine line;
			// The WGS84 geodesic is rebuilt on each click from the semi-major axis and the inverse
			// flattening.
			Module1.InitializeGeodesic(&geodesic, Module1.WgsSemiMajorAxis(), Module1.WgsInverseFlattening());
			Module1.CreateGeodesicLine(&geodesic, &line, latitude, longitude, azimuth);
			double latitude2;
			double longitude2;
			double azimuth2;
			double reducedLength;
			// The end point lies distance metres from the input point, starting along the given
			// azimuth.
			Module1.ComputeGeodesicPosition(&line, distance, &latitude2, &longitude2, &azimuth2, &reducedLength, false);
			// F4 shows the grid coordinates to a tenth of a millimetre, and F10 shows the angles
			// in degrees.
			this.coordinatesLabel.Text = string.Format(CultureInfo.InvariantCulture,
				"{0}: easting {1:F4} m, northing {2:F4} m\nEnd point: latitude {3:F10}, longitude {4:F10}, azimuth {5:F10}",
				grid, x, y, latitude2, longitude2, azimuth2);
		}
	}
}
