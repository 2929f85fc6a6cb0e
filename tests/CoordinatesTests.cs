/*
 * Drives the main form's coordinate calculator without showing it. Each test fills the latitude,
 * longitude, azimuth and distance boxes, calls the compute handler directly and parses numbers out
 * of the result label, which holds either the result or an error message.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Combine_Segy;
using Xunit;

/// <summary>
/// Reference values from GeographicLib's GeoConvert -u and GeodSolve (Debian's
/// geographiclib-tools).
/// </summary>
public class CoordinatesTests
{
	/// <summary>
	/// The handler's sender and event arguments go unused here, so null and EventArgs.Empty are
	/// enough to run it.
	/// </summary>
	private static string Compute(Form1 form, string latitude, string longitude, string azimuth, string distance)
	{
		form.latitudeBox.Text = latitude;
		form.longitudeBox.Text = longitude;
		form.azimuthBox.Text = azimuth;
		form.distanceBox.Text = distance;
		form.computeButton_Click(null, EventArgs.Empty);
		return form.coordinatesLabel.Text;
	}

	private static double Value(string text, string name)
	{
		// Takes the first number after the name and a space; the invariant culture keeps the dot
		// as decimal separator whatever the machine's locale.
		return double.Parse(Regex.Match(text, name + @" (-?[0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The polar rows fall outside UTM's 80°S to 84°N span, so the label names a UPS zone instead
	/// of a numbered UTM zone.
	/// </summary>
	[Theory]
	[InlineData("48.8566", "2.3522", "UTM zone 31N", 452482.5327, 5411717.1769)]
	[InlineData("-33.8688", "151.2093", "UTM zone 56S", 334368.6336, 6250948.3454)]
	[InlineData("85.5", "-40.25", "UPS N", 1677032.4971, 1618495.3776)]
	[InlineData("-87.25", "100.5", "UPS S", 2300258.2706, 1944350.4189)]
	public void GivesTheGridPosition(string latitude, string longitude, string grid, double easting, double northing)
	{
		using (Form1 form = new Form1())
		{
			// A zero azimuth and distance leave the geodesic at the start point, so only the grid
			// position is checked.
			string text = Compute(form, latitude, longitude, "0", "0");
			Assert.StartsWith(grid + ":", text);
			// Precision 3 compares the metres to three decimal places, a millimetre.
			Assert.Equal(easting, Value(text, "easting"), 3);
			Assert.Equal(northing, Value(text, "northing"), 3);
		}
	}

	[Fact]
	public void FollowsTheGeodesicToItsEndPoint()
	{
		using (Form1 form = new Form1())
		{
			string text = Compute(form, "40.6", "-73.8", "51.3", "5500000");
			// The end point and the forward azimuth must match the reference within 1e-8 degrees.
			Assert.InRange(Value(text, "latitude") - 51.66684865007905, -1e-8, 1e-8);
			Assert.InRange(Value(text, "longitude") - -1.25011141275898, -1e-8, 1e-8);
			Assert.InRange(Value(text, "azimuth") - 107.29918255936869, -1e-8, 1e-8);
		}
	}

	[Fact]
	public void MistakesEndInAMessage()
	{
		using (Form1 form = new Form1())
		{
			Assert.Equal("Latitude must lie between -90 and 90 degrees.", Compute(form, "90.5", "0", "0", "0"));
			// The message quotes the distance text as typed, unit and all.
			Assert.Equal("Distance is not a number: '10 km'.", Compute(form, "10", "0", "0", "10 km"));
		}
	}
}
