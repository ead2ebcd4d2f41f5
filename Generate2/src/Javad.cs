/*
 * Holds persisted attitude-error settings and a simulation that produces attitude, depth and
 * position for a given time. GetValues queries the pitch, roll, heading, depth and lat/long
 * generators. Once a SON2 record has been parsed and EnableLSITL is on, it swaps in the last
 * attitude read from a serial port, then shifts the position by a UTM offset. The port raises
 * ReceiveData, which buffers text and updates the shared last pitch, roll and heading fields that
 * GetValues reads. Changing the enable flag, port or baud rate tears down and reopens the port
 * through UpdateLSITL, and Save/Import round-trip the settings as XML attributes.
 */
using System;
using System.Xml;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Text.RegularExpressions;
using System.IO.Ports;
using Ixmebex.Helpers;
using Ixmebex.Communication;


namespace Generate2
{
	/// <summary>
	/// Three RMS values and three fixed flags, stored as XML attributes under the same names in
	/// Save and Import.
	/// </summary>
	public class JavadParams
	{
		public double	PitchRMS
		{
			get;
			set;
		}

		public double	RollRMS
		{
			get;
			set;
		}

		public double	HeadingRMS
		{
			get;
			set;
		}

		public bool		ABFixed
		{
			get;
			set;
		}

		public bool		ACFixed
		{
			get;
			set;
		}

		public bool	ADFixed
		{
			get;
			set;
		}

		/// <summary>
		/// These defaults equal the fallbacks in Import, so a fresh instance and one imported from
		/// an element with no attributes hold the same values.
		/// </summary>
		public JavadParams()
		{
			PitchRMS		= 0.1;
			RollRMS			= 0.1;
			HeadingRMS		= 0.1;
			ABFixed			= true;
			ACFixed			= true;
			ADFixed			= true;
		}

		public void Save( XmlElement javadElement, XmlDocument document)
		{
			XMLHelper.SaveAttribute( ref document, ref javadElement, "PitchRMS", PitchRMS);
			XMLHelper.SaveAttribute( ref document, ref javadElement, "RollRMS", RollRMS);
			XMLHelper.SaveAttribute( ref document, ref javadElement, "HeadingRMS", HeadingRMS);
			XMLHelper.SaveAttribute( ref document, ref javadElement, "ABFixed", ABFixed);
			XMLHelper.SaveAttribute( ref document, ref javadElement, "ACFixed", ACFixed);
			XMLHelper.SaveAttribute( ref document, ref javadElement, "ADFixed", ADFixed);
		}

		/// <summary>
		/// Each attribute that is absent falls back to the constructor's default, 0.1 or true.
		/// </summary>
		public void Import( XmlElement childElement)
		{
			PitchRMS	= XMLHelper.LoadAttribute( childElement, "PitchRMS", 0.1);
			RollRMS		= XMLHelper.LoadAttribute( childElement, "RollRMS", 0.1);
			HeadingRMS	= XMLHelper.LoadAttribute( childElement, "HeadingRMS", 0.1);
			ABFixed		= XMLHelper.LoadAttribute( childElement, "ABFixed", true);
			ACFixed		= XMLHelper.LoadAttribute( childElement, "ACFixed", true);
			ADFixed		= XMLHelper.LoadAttribute( childElement, "ADFixed", true);
		}
	}

	public class Simulation
	{
		/// <summary>
		/// GetValues adds X to the UTM easting, Y to the UTM northing and the heading offset
		/// straight to the heading; Save does not write them.
		/// </summary>
		public double dCASIUSOffsetX = 0.0;
		public double dCASIUSOffsetY = 0.0;
		public double dCASIUSOffsetHeading = 0.0;

		/// <summary>
		/// NaN until the first SON2 record parses; GetValues treats a NaN roll as "no serial data
		/// yet", and all three are always set together.
		/// </summary>
		private double					m_dLastPitch = double.NaN;
		private double					m_dLastRoll = double.NaN;
		private double					m_dLastHeading = double.NaN;

		/// <summary>
		/// Carries the trailing partial line from one ReceiveData call to the next.
		/// </summary>
		private string					m_sDataBuffer = string.Empty;

		// LSITL data
		private bool					bEnableLSITL = false;
		private string					sLSITLPort = "";
		private int						nLSITLBaudRate = 115200;
		/// <summary>
		/// Matches a colon, a six-digit time plus three-digit milliseconds, then roll and pitch as
		/// a minus or space followed by six digits, heading as optional minus and six digits, a
		/// variance and an optional state letter.
		/// </summary>
		private static	Regex			m_SON2Parser =  new Regex(@":(?<Hours>\d{2})(?<Minutes>\d{2})(?<Seconds>\d{2})(?<Milliseconds>\d{3})(?<Roll>[-\s]\d{6})(?<Pitch>[-\s]\d{6})\s?(?<Heading>-?\d{6})\s?(?<EstimatedVariance>\d+)(?<State>[a-zA-Z]?)", RegexOptions.IgnoreCase|RegexOptions.Multiline|RegexOptions.Compiled|RegexOptions.Singleline |RegexOptions.IgnorePatternWhitespace );
		private Serialport				m_LSITLSerialPort = null;

		// CASIUS TBS Data
		private double					m_dCASIUSRadius = 100.0;			// radius of circle
		private double					m_dCASIUSOffsetAngle = 0.0;			// Angle of circle about north 

		// Depth
		private double					m_WaterDepth = 1000.0;

		private LatLong					m_LatLongSettings = null;
		private FixedSine				m_DepthSettings = null;
		private FixedSine				m_PitchSettings = null;
		private FixedSine				m_RollSettings = null;
		private FixedSine				m_HeadingSettings = null;

		private bool					m_IsLoading = false;

		// Replay file
		Replay m_replay;

		/// <summary>
		/// Constructor
		/// </summary>
		public Simulation(LatLong LatLongSettings, FixedSine DepthSettings, FixedSine PitchSettings, FixedSine RollSettings, FixedSine HeadingSettings, Replay replay)
		{
			m_LatLongSettings		= LatLongSettings;
			m_DepthSettings			= DepthSettings;
			m_PitchSettings			= PitchSettings;
			m_RollSettings			= RollSettings;
			m_HeadingSettings		= HeadingSettings;

			// Replay file
			m_replay = replay;
		}

		/// <summary>
		/// Null when no replay was supplied; otherwise whatever the replay returns.
		/// </summary>
		public byte[] NextReplayMessage
		{
			get
			{
				byte[] replayMessage = null;
				if (m_replay != null)
				{
					return m_replay.NextReplayMessage;
				}

				return replayMessage;
			}
		}

		/// <summary>
		/// Appends the bytes as ASCII and processes only complete lines, up to the last newline;
		/// when several records match in one call, the last one wins.
		/// </summary>
		public void ReceiveData(byte[] dataReceived)
		{
			char[] recordSeparator = { '\n' };

			m_sDataBuffer += Encoding.ASCII.GetString(dataReceived);

			// SON2 String.
			int nLastIndex = m_sDataBuffer.LastIndexOf('\n');
			if( nLastIndex > 0)
			{
				// Text after the last newline is kept, so a record split across two reads is
				// parsed once its newline arrives.
				string processBuffer = m_sDataBuffer.Substring(0, nLastIndex);
				m_sDataBuffer = m_sDataBuffer.Substring(nLastIndex+1);

				string[] records = processBuffer.Split(recordSeparator, StringSplitOptions.RemoveEmptyEntries);

				if( records != null && records.Length > 0)
				{
					foreach(string record in records)
					{
						Match son2Match = m_SON2Parser.Match(record);
						// A record that does not match leaves the previous attitude unchanged.
						if( son2Match.Length > 0)
						{
							// Thousandths of a degree, so a roll field of "-012345" gives -12.345
							// and " 001500" gives 1.5; the leading space parses as whitespace.
							m_dLastPitch =  double.Parse( son2Match.Groups["Pitch"].Value)/1000.0d;
							m_dLastRoll =  double.Parse( son2Match.Groups["Roll"].Value)/1000.0d;
							m_dLastHeading = double.Parse( son2Match.Groups["Heading"].Value)/1000.0d;
						}
					}
				}
			}
		}

		/// <summary>
		/// Calculate values from the fixed sine settings.
		/// </summary>
		public void GetValues( DateTime time, out double dPitch, out double dPitchOffsetScale, out double dRoll, out double dRollOffsetScale, out double dHeading, out double dHeadingOffsetScale, out double dDepth, out double dDepthOffsetScale, out double dLat, out double dLong, out double dEastVel_ms, out double dNorthVel_ms, out double dDepthVel_ms, out double dConvergence, out double dCMG, out double dSpeed_m_s, out string sZone )
		{
			// dOffsetScale and bUseCourseMadeGood only receive discarded outputs; heading keeps
			// its own flag because it decides later whether course made good replaces the heading.
			double dOffsetScale;
			bool bUseCourseMadeGood;

			m_PitchSettings.GetValue( time, out dPitch, out dPitchOffsetScale, out dOffsetScale, out bUseCourseMadeGood );
			m_RollSettings.GetValue( time, out dRoll, out dRollOffsetScale, out dOffsetScale, out bUseCourseMadeGood );
			bool bHeadingUseCourseMadeGood;
			m_HeadingSettings.GetValue( time, out dHeading, out dHeadingOffsetScale, out dOffsetScale, out bHeadingUseCourseMadeGood );

			// Serial attitude replaces the generated values only after a roll has been parsed; its
			// offset scales are zeroed and course made good is not applied.
			if( EnableLSITL && !double.IsNaN( m_dLastRoll ))
			{
				dPitch = m_dLastPitch;
				dRoll = m_dLastRoll;
				dHeading = m_dLastHeading;
				dPitchOffsetScale = 0.0;
				dRollOffsetScale = 0.0;
				dHeadingOffsetScale = 0.0;
				bHeadingUseCourseMadeGood = false;
			}

			// For depth the fourth output is the vertical velocity, a slot that holds a discarded
			// value in the attitude calls.
			m_DepthSettings.GetValue( time, out dDepth, out dDepthOffsetScale, out dDepthVel_ms, out bUseCourseMadeGood);

			m_LatLongSettings.GetValue( time, out dLat, out dLong, out dEastVel_ms, out dNorthVel_ms, out dCMG, out dSpeed_m_s, out sZone);
			// Applied after the serial override, so it can only take effect when the sine heading
			// setting asks for it.
			if( bHeadingUseCourseMadeGood )
			{
				dHeading = dCMG;
			}


			// Add CASIUS TBS ITL offset to the heading, lat and long
			dHeading = dHeading + dCASIUSOffsetHeading;

			// The offset is added in the zone's UTM coordinates and converted back, so convergence
			// is computed at the shifted position.
			double dEasting, dNorthing;

			// Get the UTM position
			GeodesyLib.GeodesyLib.ConvertLLtoUTM(GeodesyLib.Ellipsoids.WGS84, 
				dLat, dLong, out dNorthing, out dEasting, sZone);

			// Add offset to UTM position
			dEasting += dCASIUSOffsetX;		// offset to add to the Easting UTM coordinates
			dNorthing += dCASIUSOffsetY;	// offset to add to the Northing UTM coordinates

			// Convert back to Lat Long
			GeodesyLib.GeodesyLib.ConvertUTMtoLL(GeodesyLib.Ellipsoids.WGS84, 
				dNorthing, dEasting, sZone, out dLat, out dLong);

			// Calculate Convergence.
			dConvergence = GeodesyLib.GeodesyLib.CalculateConvergence( dLat, dLong ); // degrees
		}

		public double WaterDepth
		{
			get
			{
				return m_WaterDepth;
			}

			set
			{
				m_WaterDepth = value;
			}
		}

		/// <summary>
		/// Writes the serial settings, CASIUS radius and angle and water depth; the public offsets
		/// and IsLoading are not written.
		/// </summary>
		public void Save(XmlElement element, XmlDocument document)
		{
			XMLHelper.SaveAttribute(ref document, ref element, "EnableLSITL", bEnableLSITL);
			XMLHelper.SaveAttribute(ref document, ref element, "LSITLPort", sLSITLPort);
			XMLHelper.SaveAttribute(ref document, ref element, "LSITLBaud", nLSITLBaudRate);
			XMLHelper.SaveAttribute(ref document, ref element, "CASIUSRadius", m_dCASIUSRadius);
			XMLHelper.SaveAttribute(ref document, ref element, "CASIUSOffsetAngle", m_dCASIUSOffsetAngle);
			XMLHelper.SaveAttribute(ref document, ref element, "WaterDepth", m_WaterDepth);
		}

		/// <summary>
		/// Fields are set directly here, then the serial port is opened or closed once to match them.
		/// Defaults match the field initialisers.
		/// </summary>
		public void Import(XmlElement element, XmlDocument document)
		{
			// Fields are assigned directly, bypassing the setters that would each call
			// UpdateLSITL.
			bEnableLSITL = XMLHelper.LoadAttribute(element, "EnableLSITL", false);
			sLSITLPort = XMLHelper.LoadAttribute(element, "LSITLPort", "");
			nLSITLBaudRate = XMLHelper.LoadAttribute(element, "LSITLBaud", 115200);
			UpdateLSITL();

			m_dCASIUSRadius = XMLHelper.LoadAttribute(element, "CASIUSRadius", 100.0);
			m_dCASIUSOffsetAngle = XMLHelper.LoadAttribute(element, "CASIUSOffsetAngle", 0.0);

			m_WaterDepth =  XMLHelper.LoadAttribute(element, "WaterDepth", 1000.0);
		}

		/// <summary>
		/// Only stored here; nothing in this class reads it.
		/// </summary>
		public bool IsLoading
		{
			get
			{
				return m_IsLoading;
			}

			set
			{
				m_IsLoading = value;
			}
		}

		/// <summary>
		/// Reopening happens only on an actual change; disabling closes the port but keeps the last
		/// parsed attitude, which GetValues uses again after re-enabling until a newer record
		/// arrives.
		/// </summary>
		public bool EnableLSITL
		{
			get
			{
				return bEnableLSITL;
			}

			set
			{
				if( bEnableLSITL != value )
				{
					bEnableLSITL = value;
					UpdateLSITL();
				}
			}
		}

		/// <summary>
		/// Always releases any current port first, then opens a new one only when enabled and a
		/// port name is set; any failure is swallowed and leaves the port null, so no further
		/// records arrive.
		/// </summary>
		private void UpdateLSITL()
		{
			// Remove the event handler and close the comport.
			if (m_LSITLSerialPort != null)
			{
				// Removing a new delegate instance works because delegates compare equal by target
				// and method, and it stops ReceiveData from being called on a disposed port.
				m_LSITLSerialPort.ReceiveDataEvent -= new Serialport.DataReceivedEvent(this.ReceiveData);
				m_LSITLSerialPort.Close();
				m_LSITLSerialPort.Dispose();
				m_LSITLSerialPort = null;
			}

			// Try to reopen the port if required.
			if (bEnableLSITL && !String.IsNullOrEmpty(LSITLPort))
			{
				try
				{
					m_LSITLSerialPort = new Serialport(LSITLPort, LSITLBaudRate, Parity.None, 8, StopBits.One);
					m_LSITLSerialPort.Close();
					m_LSITLSerialPort.Open();
					m_LSITLSerialPort.ReceiveDataEvent += new Serialport.DataReceivedEvent(this.ReceiveData);
				}
				catch
				{
					// Undoes a partial setup, such as a port that was constructed but failed to
					// open.
					if (m_LSITLSerialPort != null)
					{
						m_LSITLSerialPort.ReceiveDataEvent -= new Serialport.DataReceivedEvent(this.ReceiveData);
						m_LSITLSerialPort.Close();
						m_LSITLSerialPort.Dispose();
						m_LSITLSerialPort = null;
					}
				}
			}
		}

		/// <summary>
		/// Assigning the same name does nothing; a different name reopens the port at once.
		/// </summary>
		public string LSITLPort
		{
			get
			{
				return sLSITLPort;
			}

			set
			{
				if (sLSITLPort != value )
				{
					sLSITLPort = value;
					UpdateLSITL();
				}
			}
		}

		/// <summary>
		/// A changed rate reopens the port with the new value; an equal rate is ignored.
		/// </summary>
		public int LSITLBaudRate
		{
			get
			{
				return nLSITLBaudRate;
			}

			set
			{
				if (nLSITLBaudRate != value)
				{
					nLSITLBaudRate = value;
					UpdateLSITL();
				}
			}
		}

		/// <summary>
		/// Stored and persisted only; GetValues does not use it.
		/// </summary>
		public double CASIUSRadius
		{
			get
			{
				return m_dCASIUSRadius;
			}

			set
			{
				m_dCASIUSRadius = value;
			}
		}

		public double CASIUSOffsetAngle
		{
			get
			{
				return m_dCASIUSOffsetAngle;
			}

			set
			{
				m_dCASIUSOffsetAngle = value;
			}
		}
	}

}
