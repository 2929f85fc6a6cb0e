using System;
using GeographicLib;

internal unsafe partial class Module1
{
	/// <summary>
	/// Layout: a at 0, inverse flattening at 8, f at 16, 1 - f at 24, e^2 at 32, e'^2 at 40, the
	/// third flattening n at 48 and the polar semi-axis b at 56.
	/// </summary>
	internal static Geodesic* InitializeGeodesic(Geodesic* self, double a, double inverseFlattening)
	{
		double f = 1.0 / inverseFlattening;
		double e2 = f * (2.0 - f);
		*(double*)self = a;
		*(double*)((long)self + 8L) = inverseFlattening;
		*(double*)((long)self + 16L) = f;
		*(double*)((long)self + 24L) = 1.0 - f;
		*(double*)((long)self + 32L) = e2;
		*(double*)((long)self + 40L) = e2 / Sq(1.0 - f);
		*(double*)((long)self + 48L) = f / (2.0 - f);
		*(double*)((long)self + 56L) = a * (1.0 - f);
		return self;
	}

	/// <summary>
	/// Layout: a at 0, inverse flattening at 8, f at 16, e^2 at 24, e at 32, 1 - e^2 at 40, the
	/// factor c = sqrt(1 - e^2) exp(e atanh e) at 48 (so rho = a k0 tau / c) and k0 at 56.
	/// </summary>
	internal static PolarStereographic* InitializePolarStereographic(PolarStereographic* self, double a, double inverseFlattening, double k0)
	{
		double f = 1.0 / inverseFlattening;
		double e2 = f * (2.0 - f);
		*(double*)self = a;
		*(double*)((long)self + 8L) = inverseFlattening;
		*(double*)((long)self + 16L) = f;
		*(double*)((long)self + 24L) = e2;
		*(double*)((long)self + 32L) = Math.Sqrt(Math.Abs(e2));
		*(double*)((long)self + 40L) = 1.0 - e2;
		*(double*)((long)self + 48L) = Math.Sqrt(1.0 - e2) * Math.Exp(ComputeIsometricTerm(self, 1.0));
		*(double*)((long)self + 56L) = k0;
		return self;
	}

	/// <summary>
	/// Layout: a at 0, inverse flattening at 8, f at 16, k0 at 24, e^2 at 32, e at 40, the third
	/// flattening n at 48, the rectifying radius at 56 and the six Krüger coefficients alpha1 to
	/// alpha6 (series in n to n^6) at 64 to 104.
	/// </summary>
	internal static TransverseMercator* InitializeTransverseMercator(TransverseMercator* self, double a, double inverseFlattening, double k0)
	{
		double f = 1.0 / inverseFlattening;
		double e2 = f * (2.0 - f);
		double n = f / (2.0 - f);
		double n2 = n * n;
		*(double*)self = a;
		*(double*)((long)self + 8L) = inverseFlattening;
		*(double*)((long)self + 16L) = f;
		*(double*)((long)self + 24L) = k0;
		*(double*)((long)self + 32L) = e2;
		*(double*)((long)self + 40L) = Math.Sqrt(Math.Abs(e2));
		*(double*)((long)self + 48L) = n;
		*(double*)((long)self + 56L) = a / (1.0 + n) * (((n2 / 256.0 + 1.0 / 64.0) * n2 + 0.25) * n2 + 1.0);
		double* alpha = (double*)((long)self + 64L);
		alpha[0] = n * (1.0 / 2.0 + n * (-2.0 / 3.0 + n * (5.0 / 16.0 + n * (41.0 / 180.0 + n * (-127.0 / 288.0 + n * (7891.0 / 37800.0))))));
		alpha[1] = n2 * (13.0 / 48.0 + n * (-3.0 / 5.0 + n * (557.0 / 1440.0 + n * (281.0 / 630.0 + n * (-1983433.0 / 1935360.0)))));
		alpha[2] = n2 * n * (61.0 / 240.0 + n * (-103.0 / 140.0 + n * (15061.0 / 26880.0 + n * (167603.0 / 181440.0))));
		alpha[3] = n2 * n2 * (49561.0 / 161280.0 + n * (-179.0 / 168.0 + n * (6601661.0 / 7257600.0)));
		alpha[4] = n2 * n2 * n * (34729.0 / 80640.0 + n * (-3418889.0 / 1995840.0));
		alpha[5] = n2 * n2 * n2 * (212378941.0 / 319334400.0);
		return self;
	}

	/// <summary>
	/// Transverse Mercator by Krüger's series: the conformal latitude's tangent tau' from tau, the
	/// spherical coordinates xi' and eta' on the sphere, then xi and eta by the six-term sums,
	/// scaled by k0 times the rectifying radius. Longitudes are taken from lon0 and must lie within
	/// 90 degrees of it.
	/// </summary>
	internal static void ForwardTransverseMercator(TransverseMercator* self, double lon0, double lat, double lon, double* x, double* y)
	{
		double lambda = AngleNormalize(lon - lon0) * DegreesToRadians();
		double tau = TanWithOverflow(lat * DegreesToRadians());
		double secant = Hypot(1.0, tau);
		double sigma = Math.Sinh(ComputeIsometricTerm(self, tau / secant));
		double taup = Hypot(1.0, sigma) * tau - sigma * secant;
		double cosLambda = Math.Cos(lambda);
		double xip = Math.Atan2(taup, cosLambda);
		double etap = Asinh(Math.Sin(lambda) / Hypot(taup, cosLambda));
		double xi = xip;
		double eta = etap;
		double* alpha = (double*)((long)self + 64L);
		for (int j = 1; j <= 6; j++)
		{
			xi += alpha[j - 1] * Math.Sin(2 * j * xip) * Math.Cosh(2 * j * etap);
			eta += alpha[j - 1] * Math.Cos(2 * j * xip) * Math.Sinh(2 * j * etap);
		}
		double scale = *(double*)((long)self + 24L) * *(double*)((long)self + 56L);
		*x = eta * scale;
		*y = xi * scale;
	}

	/// <summary>
	/// UTM on WGS84 between 80 S and 84 N: the 6-degree zone of the longitude, false easting 500000
	/// and, south of the equator, SouthernFalseNorthing. Elsewhere UPS about the nearer pole, false
	/// easting and northing 2000000. Returns the zone, 0 for UPS.
	/// </summary>
	internal static int ForwardUtmUps(double lat, double lon, bool* northp, double* x, double* y)
	{
		*northp = lat >= 0.0;
		if (lat >= -80.0 && lat < 84.0)
		{
			int zone = (int)Math.Floor((AngleNormalize(lon) + 180.0) / 6.0) + 1;
			TransverseMercator projection;
			InitializeTransverseMercator(&projection, WgsSemiMajorAxis(), WgsInverseFlattening(), UtmScaleFactor());
			ForwardTransverseMercator(&projection, ZoneCentralMeridian(zone), lat, lon, x, y);
			*x += 500000.0;
			if (!*northp)
			{
				*y += SouthernFalseNorthing();
			}
			return zone;
		}
		PolarStereographic stereographic;
		InitializePolarStereographic(&stereographic, WgsSemiMajorAxis(), WgsInverseFlattening(), PolarScaleFactor());
		double gamma;
		double k;
		ForwardStereographic(&stereographic, *northp, lat, lon, x, y, &gamma, &k);
		*x += 2000000.0;
		*y += 2000000.0;
		return 0;
	}
}
