/*
 * Reads back the state of a two-source synthesizer over the serial link and pushes it into the
 * main form's panels. Each query writes a command through Program.sp and reads the reply text with
 * commInput. Reply lines go to parseDallLine, which dispatches on the first word of the line. Most
 * keywords store a display string in a per-source text array and set the matching panel box's
 * Requested value. Per-source arrays use index 0 and 1; during a full read the index comes from
 * earlier "S", "S1" or "S2" lines held in sourceIndex. After a full read, extractRegisterValues
 * splits the raw register words into fields, and ListQuery raises ListChange after filling both
 * sources' list tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Holds limits, option lists and the last values read for both sources; most per-source members
/// are two-element arrays indexed by source number minus one.
/// </summary>
public class RegReader
{
	#region declarations
	public const decimal MinFreq = 0.0000M;
	public const decimal MaxFreq = 99999.0000M;
	public const decimal FreqStepDefault = 1.0000M;
	public const decimal FreqStepMin = 0.00000M;
	public const decimal FreqStepMax = 100.0000M;

	public const int FracIntDefault		= 0;
	public const int spurModeDefault	= 0;

	public const decimal AmModulationDefault	= 0.0M;
	public const decimal AmModulationMin		= 0.0M;
	public const decimal AmModulationMax		= 31.5M;
	public const decimal AmModulationStep		= 0.5M;

	public const decimal AmFreqDefault	= 1.000M;
	public const decimal AmFreqMin		= 0.001M;
	public const decimal AmFreqMax		= 10.000M;
	public const decimal AmFreqStep		= 0.100M;

	public const int refSourceDefault	= 0;

	public const decimal refTrim10Default	=    0M	;
	/// <summary>
	/// 511 and -512 are the ends of the signed 10-bit range.
	/// </summary>
	public const decimal refTrim10Max		=  511M	;   // = 0b0111111111 ;
	public const decimal refTrim10Min     = -512M	;   //    0b1000000000 ;
	
	public const decimal attenDefault = 15.0M;
	public const decimal attenMin = 0.0M;
	public const decimal attenMax = 31.5M;
	public const decimal attenStep = 0.5M;

	public const decimal rfPowerLevelMin = 0M;
	public const decimal rfPowerLevelMax = 3M;

	public const decimal sweepStopMax  = 6000M;
	public const decimal sweepStepMin  = 0.00001M;
	public const decimal sweepStepMax  = 4294M;

	public const decimal sweepRateMin  =            0.1M   ;
	public const decimal sweepRateMax  = 1000000M ;
	public const decimal sweepRateDefault =            1.0M   ;
	public const decimal sweepRetraceMin  =            0M   ;
	public const decimal sweepRetraceMax  = 10000M ;
	public const decimal sweepRetraceDefault =            0M   ;


	/// <summary>
	/// These values are the indexes of the matching words in TmodeList.
	/// </summary>
	public const int triggerModeAuto	= 0;
	public const int triggerModeManual	= 1;
	public const int triggerModeExternal = 2;
	public const int triggerModeExtstep	= 3;

	public const decimal chargePumpMin =  0M;
	public const decimal chargePumpMax = 15M;
	public const decimal chargePumpIncr = 1M; 
	public const decimal chargePumpDefault	= 7M;

	public const int MuxDefault = 6;

	//   Program specific constants
	public static string[] synthModeList = { "CW", "SWEEP", "LIST" };


	/// <summary>
	/// Two-entry default arrays such as this one hold one value per source, index 0 for source 1.
	/// </summary>
	public static decimal[] freqDefault = { 2440.000000M, 2480.000000M };
	public static string[] FracIntList = { "FRAC", "INT", "AUTO" };

	/// <summary>
	/// Left null here; SDN lines for model "5009b" look their word up in this array, so it must be
	/// assigned before such a reply is parsed.
	/// </summary>
	public static string[] spurModeList;
	public static string[] spurMode5009List = { "Low Noise", "Unused", "Spur Mode 1", "Spur Mode 2" };
	public static string[] spurMode5009bList = { "LN1", "LN2", "LS1", "LS2" };

	public static string[] feedBackModes = { "Divider", "VCO" };

	public static decimal[] sweepStartDefault = { 2100.0000M, 3500.0000M };
	public static decimal sweepStartMin = 23M;
	public static decimal[] sweepStopDefault = { 2800.0000M, 3600.0000M };
	public static decimal[] sweepStepDefault = { 1M, 2M };


	/// <summary>
	/// Index 4, "not set", is what parseDallLine requests when a TMODE line has no value.
	/// </summary>
	public static string[] TmodeList = {"AUTO", "MANUAL", "EXTERNAL", "EXTSTEP", "not set"};

	/// <summary>
	/// Thirteen entries, indexes 0 to 12; MuxDefault 6 selects "Digital LD".
	/// </summary>
	public static string[] MUX_Options = {  "TriState", "D-VDD", "D-GND", "R-div", "N-div",
                                "Analog LD", "Digital LD", "Sync", "Unused",
                                         "Unused", "Unused", "Unused", "Read SPI reg" };

	public const decimal clockDividerDefault = 1M;


	/// <summary>
	/// Set from the lock words on "S1" and "S2" reply lines.
	/// </summary>
	public Boolean[] locked = new Boolean[2];

	public string status;
	public string vbat;
	public string temperature;

	public string refSourceText;
	public string refFreqText;
	public string refTrim;
	public string refTrim10;

	/// <summary>
	/// Starts true in the constructor and is cleared when a DALL reply is too short to parse.
	/// </summary>
	public bool firstUpdate;

	#endregion



	//===========================================================
	// Standard Constructor
	#region Standard
	public RegReader()
	{
		// Seeds both sources with defaults so the panels have values before any read-back arrives.
		firstUpdate = true;
		freqText[0] = freqText[1] = "Not Read";
		refTrim10 = Convert.ToString(refTrim10Default);
		refDoubler[1] = refDoubler[0] = 1;		//1x
		refDivider[1] = refDivider[0] = 0;		
		// Power level starts at rfPowerLevelMax, which is 3.
		rfPowerLevel[1] = rfPowerLevel[0] = Convert.ToInt32(rfPowerLevelMax);
		RFenabled[1] = RFenabled[0] = 1;
		Mux[1] = Mux[0] = MuxDefault;
		powerOn[1] = powerOn[0] = 1;
	}
	#endregion



	//===========================================================
	// event management
	#region event handling
	public event EventHandler ListChange;
	#endregion

	#region conversions
	private decimal parseMegaherz(string input, string units)
	{

		// The unit writes a dot, so parsing first uses the invariant culture and then retries in
		// the current culture with the dot replaced by a comma. On failure or unknown units it
		// returns -1, so callers cannot tell an error from a real value of -1.
		decimal val = -1;
		if (!decimal.TryParse(input, NumberStyles.Number, CultureInfo.InvariantCulture, out val))
		{
			string fixedInput = input.Replace('.', ',');
			if (!decimal.TryParse(fixedInput, out val))
			{
				Program.reportError("ParseMegaherz : Invalid Data");
				return -1;
			}
		}
		// Units are compared case-insensitively and the result is in MHz. For example, "2.44" with
		// "GHz" gives 2440, and "500" with "kHz" gives 0.5.
		switch (units.ToUpper())
		{
			case "MHZ":
				return val;
			case "KHZ":
				return val / 1000;
			case "GHZ":
				return val * 1000;
			default:
				return -1;
		}
	}

	/// <summary>
	/// Uses the same invariant-then-comma retry as parseMegaherz, but with no units. It reports the
	/// bad text and returns -1 on failure.
	/// </summary>
	private decimal parseDecimal(string input)
	{
		decimal val;
		if (decimal.TryParse(input, NumberStyles.Number, CultureInfo.InvariantCulture, out val))
			return val;
		else
		{
			string fixedInput = input.Replace('.', ',');
			if (decimal.TryParse(fixedInput, out val))
				return val;
			else
			{
				Program.reportError("ParseDecimal : Invalid Data: "+input);
				return -1;
			}
		}
	}

	/// <summary>
	/// Parses in the current culture. Failure reports the text and returns -1, which callers pass
	/// on to the panels unchanged.
	/// </summary>
	private int parseInteger(string input)
	{
		int val;
		if (int.TryParse(input, out val))
			return val;
		else
		{
			Program.reportError("ParseInteger : Invalid Data: " + input);
			return -1;
		}
	}

	/// <summary>
	/// start is the high bit and end the low bit, both inclusive. The width start-end+1 indexes
	/// bitMask, so it must be 0 to 16. Example: (30, 15) gives width 16, mask 0xFFFF, shift 15.
	/// </summary>
	private int getBits(int input, int start, int end)
	{
		int result;
		int bits = start - end + 1;
		int mask = bitMask[bits];
		result = (input >> end) & mask;
		return result;
	}

	/// <summary>
	/// Entry n has its n lowest bits set.
	/// </summary>
	private static int[] bitMask = {
	        0x0000,		/* 0 */
		0x0001,
		0x0003,
		0x0007, 
		0x000F,		/* 4 */
		0x001F, 
		0x003F, 
		0x007F,
		0x00FF,		/* 8 */
		0x01FF, 
		0x03FF, 
		0x07FF,
		0x0FFF,		/* C */
		0x1FFF, 
		0x3FFF, 
		0x7FFF,
		0xFFFF
	};

	/// <summary>
	/// Uses words 0, 2, 3 and 4 of each source's register row, filled by ALLREGS or "// Regs:"
	/// lines. A word parsed as a negative int still yields the right field, because the arithmetic
	/// shift's extra ones are masked off.
	/// </summary>
	private void extractRegisterValues()
	{
		for (int ix = 0; ix < 2; ix++)
		{
			N[ix] = getBits(register[ix, 0], 30, 15);
			frac[ix] = getBits(register[ix, 0], 14, 3);
			TRI[ix] = getBits(register[ix, 2], 4, 4);
			VCO[ix] = getBits(register[ix, 3], 31, 26);
			VCO_Divider[ix] = getBits(register[ix, 3], 22, 20);
			CDM[ix] = getBits(register[ix, 3], 16, 15);
			CDIV[ix] = getBits(register[ix, 3], 14, 3);
			int fb=getBits(register[ix, 4], 23, 23);
			feedback[ix] = fb;
			// The feedback field is one bit wide, so it is always a valid index into the two-entry
			// feedBackModes.
			feedbackText[ix] = feedBackModes[fb];
		}
	}
	#endregion
	//===========================================================
	// Read Operations
	#region Read operations



	/// Full SPI register read-back
	public void DallQuery()
	{
		string s;
		if (Program.suppressDall) return;
		s = "";
		// The timer flag is saved so polling stays off during the exchange, and restored after it.
		bool timerWasSuppressed = Program.suppressTimer;
		int errCount = 0;
		Program.suppressTimer = true;
		// Reset so that lines before the first source-select line use index -1. Indexing with it
		// throws, and that exception is caught and counted below.
		sourceIndex = -1;
		Program.sp.WritePort("DALL");
		s = Program.sp.commInput();
		// A reply under 250 characters is treated as a failed read, and nothing is parsed.
		if (s.Length < 250)
		{
			Program.reportError("Registers could not be read");
			firstUpdate = false;
		}
		else
		{
			StringReader sr = new StringReader(s);
			string line = sr.ReadLine();
			while (line != null)
			{
				if (line != "")
				{
					try
					{
						parseDallLine(sourceIndex, line);
					}
					catch 
					{
						// Only the first two bad lines get their own message box; when there are
						// three or more, the total is shown once after the loop.
						if(++errCount < 3)
							MessageBox.Show(line, "Unexpected output from Read-Registers");
					}
				}
				line = sr.ReadLine();
			}
			if(errCount > 2)
				MessageBox.Show(string.Format("Total errors = {0}", errCount), "Unexpected output from Read-Registers");
			// Runs only after every line is parsed, so the register fields come from this reply's
			// ALLREGS or "// Regs:" lines.
			extractRegisterValues();
			Program.mainForm.displayActuals();
		}
		Program.suppressTimer = timerWasSuppressed;
	}


	/// <summary>
	/// ix is the source index passed in by the caller. Semicolons are removed and the line is split
	/// on runs of whitespace. A line with too few fields throws on indexing; DallQuery catches and
	/// counts such exceptions.
	/// </summary>
	public void parseDallLine(int ix, string line)
	{
		line = line.Replace(";", "");
		int n;
		var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		switch (parts.Length == 0 ? "" : parts[0].ToUpper())
		{
			case "DALL":
				break;
			case "S":
				// For example, "S 2" sets sourceIndex to 1 for the lines that follow.
				sourceIndex = int.Parse(parts[1])-1;
				break;
			// With a second word, the line sets that source's lock flag: true only when the word
			// is "LOCKED" in any case. A bare "S1" selects source 0.
			case"S1":
				if (parts.Length > 1)
					Program.mainForm.lockLine.Lock1 = Program.regReader.locked[0] = parts[1].ToUpper() == "LOCKED";
				else
					sourceIndex = 0;
				break;
			case"S2":
				if (parts.Length > 1)
					Program.mainForm.lockLine.Lock2 = Program.regReader.locked[1] = parts[1].ToUpper() == "LOCKED";
				else
					sourceIndex = 1;
				break;
			case "F":
				// Display text comes from fields 5 and 6, while the requested value is parsed from
				// fields 1 and 2.
				freqText[ix] = (parts[5] + " " + parts[6]);
				Program.mainForm.CW_panel.freqBox[ix].Requested = parseMegaherz(parts[1], parts[2]);
				break;
			case "OFF":
			case "OFFSET":
				offsetText[ix] = parts[1] + " " + parts[2];
				Program.mainForm.CW_panel.offsetBox[ix].Requested = parseMegaherz(parts[1], parts[2]);
				break;
			case "FS":
			case "FSTEP":
				freqStepText[ix] = parts[1] + " " + parts[2];
				Program.mainForm.CW_panel.freqStepBox[ix].Requested = parseMegaherz(parts[1], parts[2]);
				break;

			case "START":
				sweepStartText[ix] = parts[5] + " " + parts[6];
				Program.mainForm.sweepPanel.sweepStartBox[ix].Requested = parseMegaherz(parts[1], parts[2]);
				break;
			case "STOP":
				sweepStopText[ix] = parts[5] + " " + parts[6];
				Program.mainForm.sweepPanel.sweepStopBox[ix].Requested = parseMegaherz(parts[1], parts[2]);
				break;
			case "STEP":
				sweepStepText[ix] = parts[1] + " " + parts[2];
				Program.mainForm.sweepPanel.sweepStepBox[ix].Requested = parseMegaherz(parts[1], parts[2]);
				break;
			case "RATE":
				// Field 2 is skipped; the text joins fields 1 and 3.
				sweepRateText[ix] = parts[1] + " " + parts[3];
				Program.mainForm.sweepPanel.sweepRateBox[ix].Requested = parseDecimal(parts[1]);
				break;
			case "RTIME":
				sweepRetraceText[ix] = parts[1] + " " + parts[3];
				Program.mainForm.sweepPanel.sweepRetraceBox[ix].Requested = parseDecimal(parts[1]);
				break;
			case "TMODE":
				if (parts.Length > 1)
				{
					triggerModeText[ix] = parts[1];
					// The match is case-sensitive, and an unknown word gives -1.
					n = Array.IndexOf(TmodeList, parts[1]);
					Program.mainForm.sweepPanel.triggerModeBox[ix].Requested = n;
				}
				else
					Program.mainForm.sweepPanel.triggerModeBox[ix].Requested = 4;
				break;
			case "PFD":
				// Program.model decides here: one model skips the line, two others parse it, and
				// any other model leaves the PFD values as they were.
				if (Program.model == "5009b")
					break;
				if (Program.model == "5009" || Program.model == "5009a")
				{
					PfdText[ix] = (parts[5] + " " + parts[6]);
					Program.mainForm.refPanel.PFD_Box[ix].Requested = parseMegaherz(parts[1], parts[2]);
				}
				break;
			// The same index is pushed into both the CW and sweep panels' boxes.
			case "INTFRAC":
				FracIntText[ix] = parts[1];
				n = Array.IndexOf(FracIntList, parts[1]);
				Program.mainForm.CW_panel.FracIntBox[ix].Requested = n;
				Program.mainForm.sweepPanel.FracIntBox[ix].Requested = n;
				break;
			case "ATT":
				attenText[ix] = parts[1] + " dB";
				Program.mainForm.powerPanel.attenuatorBox[ix].Requested = parseDecimal(parts[1]);
				break;
			case "PLEVEL":
				// Only the text is stored, taken from fields 3 and 4, field 3 alone, or field 1,
				// depending on how many fields the line has.
				if (parts.Length >= 5)
					rfPowerLevelText[ix] = parts[3] + " " + parts[4];
				else
					if (parts.Length >= 4)
						rfPowerLevelText[ix] = parts[3];
					else
						rfPowerLevelText[ix] = parts[1];
				break;
			case "PDN":
				powerOnText[ix] = parts[1];
				Program.mainForm.powerPanel.powerBtn[ix].Requested = parseInteger(parts[1]);
				break;
			case "OEN":
				RFenabledText[ix] = parts[1];
				Program.mainForm.powerPanel.RFenable[ix].Requested = parseInteger(parts[1]);
				break;
			case "MOD":
			case "MODE":
				synthModeText[ix] = parts[1];
				n = Array.IndexOf(synthModeList, parts[1]);
				Program.mainForm.modePanel.modeBox[ix].Requested = n;
				break;
			case "REFS":
				refSourceText = parts[1];
				Program.mainForm.refPanel.refSourceBox.Requested = int.Parse(parts[1]);
				break;
			case "REF":
				refFreqText = parts[1] + " " + parts[2];
				Program.mainForm.refPanel.refFreqBox.Requested = parseMegaherz(parts[1], parts[2]);
				break;
			case "REFTRIM":
				refTrim = parts[1];
				break;
			case "REFT10":
				refTrim10 = parts[1];
				break;
			case "REFDB":
				refDoublerText[ix] = parts[1];
				Program.mainForm.refPanel.refDoublerBtn[ix].Requested = parseInteger(parts[1]);
				break;
			case "REFDIV":
				refDividerText[ix] = parts[1];
				Program.mainForm.refPanel.refDividerBtn[ix].Requested = parseInteger(parts[1]);
				break;
			case "CP":
				chargePumpCurrentText[ix] = parts[1];
				break;
			case "SDN":
				spurModeText[ix] = parts[1];
				// On this model the spur mode arrives as a word and is looked up by position;
				// other models send the number directly.
				if (Program.model == "5009b")
					n = Array.IndexOf(spurModeList, parts[1]);
				else
					n = parseInteger(parts[1]);
				Program.mainForm.CW_panel.spurModeBox[ix].Requested = n;
				break;
			case "AM":
				// The long form carries units. An AM frequency unit of exactly "Hz" is divided by
				// 1000, so "500 Hz" becomes 0.5; any other unit word leaves the number unchanged.
				if (parts.Length >= 5)
				{
					AmModulationText[ix] = parts[1] + " " + parts[2];
					AmFreqText[ix] = parts[3] + " " + parts[4];
					Program.mainForm.CW_panel.AmModulationBox[ix].Requested = parseDecimal(parts[1]);
					decimal f = parseDecimal(parts[3]);
					if (parts[4] == "Hz")
						f /= 1000;
					Program.mainForm.CW_panel.AmFreqBox[ix].Requested = f;
				}
				else
				{
					AmModulationText[ix] = parts[1];
					AmFreqText[ix] = parts[2];
					Program.mainForm.CW_panel.AmModulationBox[ix].Requested = parseDecimal(parts[1]);
					Program.mainForm.CW_panel.AmFreqBox[ix].Requested = parseDecimal(parts[2]);
				}
				break;
			// Uses the same Hz-to-divided-by-1000 rule as the long AM form, with the number and
			// unit in fields 1 and 2.
			case "AMF":
				AmFreqText[ix] = parts[1] + " " + parts[2];
				decimal g = parseDecimal(parts[1]);
				if (parts[2] == "Hz")
					g /= 1000;
				Program.mainForm.CW_panel.AmFreqBox[ix].Requested = g;
				break;
			case "AMD":
				AmModulationText[ix] = parts[1] + " " + parts[2];
				Program.mainForm.CW_panel.AmModulationBox[ix].Requested = parseDecimal(parts[1]);
				break;
			// RUN and HALT store their own keyword as text and set the start button to 1 or 0.
			case "RUN":
				sweepRunningText[ix] = parts[0];
				Program.mainForm.sweepPanel.startSweepBtn[ix].Requested = 1;
				break;
			case "HALT":
				sweepRunningText[ix] = parts[0];
				Program.mainForm.sweepPanel.startSweepBtn[ix].Requested = 0;
				break;
			// The words after the keyword are rejoined with single spaces, because splitting
			// dropped the original spacing. A missing name becomes "Source n", where n is ix+1.
			case "NAME":
				string name = null;
				if (parts.Length < 2)
				{
					name = string.Format("Source {0}", ix + 1);
				}
				else
				{
					name = parts[1];
					for (int px = 2; px < parts.Length; px++)
						name += " " + parts[px];
				}
				Program.mainForm.CW_panel.nameBox[ix].Requested = sourceName[ix] = name;
				break;
			case "MUXOUT":
				// Takes the line text from character 12 on, after semicolons are removed, so the
				// original spacing is kept. Lines shorter than that throw.
				MuxText[ix] = line.Substring(12);
				break;
			// Field 1 is the entry number and fields 7 and 8 are the actual frequency. The entry
			// is skipped if the frequency fails to parse to -1. The panel receives the 1-based
			// source number.
			case "S1LI":
			case "S2LI":
				int entry = parseInteger(parts[1]);
				decimal actualFreq = parseMegaherz(parts[7], parts[8]);
				if (actualFreq != -1)
					Program.mainForm.listPanel.updateList(ix + 1, entry, actualFreq);
				break;
			// Six hex words follow the keyword and go into register[ix, 0..5]. Only an uppercase
			// "0X" prefix is removed. With NumberStyles.HexNumber, eight-digit values with the top
			// bit set become negative ints.
			case "ALLREGS":
				for (int p = 0; p < 6; p++)
				{
					parts[p + 1] = parts[p + 1].Replace("0X", "");
					register[ix, p] = int.Parse(parts[p + 1], System.Globalization.NumberStyles.HexNumber);
				}
				break;
			// Comment-style register lines have "Regs:" in field 1 and six hex words from field 2,
			// with a lowercase "0x" prefix removed. Any other "//" line is ignored.
			case "//":
				if (parts[1] != "Regs:")
					break;
				for (int p = 0; p < 6; p++)
				{
					parts[p + 2] = parts[p + 2].Replace("0x", "");
					register[ix, p] =
						int.Parse(parts[p + 2], System.Globalization.NumberStyles.HexNumber);
				}
				break;
			case "-1->":
			case "-2->":
			case "":
				break;
			// Unknown keywords are reported but do not throw, so DallQuery's error count does not
			// include them.
			default:
				Program.reportError("Unexpected Response\n"+line);
				break;
		}
	}



	/// Frequency query
	public void FreqQuery(int source)
	{
		Program.sp.WritePort("Freq");
		string s = Program.sp.commInput();
		StringReader sr = new StringReader(s);
		string line;
		line = sr.ReadLine();
		line = sr.ReadLine();
		parseDallLine(source -1, line);
		Program.mainForm.CW_panel.displayActuals();
	}



	/// Status query
	public void StatusQuery(bool updateStatusLine)
	{
		Program.sp.WritePort("STATUS");
		string s = Program.sp.commInput();	
		if (s.Length < 50) return;
		StringReader sr = new StringReader(s);
		string line;
		line = sr.ReadLine();
		line = sr.ReadLine();
		status = line;
		line = sr.ReadLine();
		if(updateStatusLine)
			Program.Status = status;
	}


	/// Frequency and Attenuator List query
	public void ListQuery()
	{
		string s = "";
		string line;
		string[] parts;
		int i = 0;
		for (int source = 0; source < 2; source++)
		{
			Program.sp.WritePort(string.Format("Source {0} ; List", source + 1));
			s = Program.sp.commInput();

			StringReader sr = new StringReader(s);
			line = sr.ReadLine();
			line = sr.ReadLine();
			// A reply with no second line ends the whole query without raising ListChange, even if
			// the first source's tables were already updated.
			if (line == null) return;
			while (line != null)
			{
				if (line == "")
					break;

				parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				// Entry numbers are 1-based and must be 1 to 32 to fit the 32-column tables.
				i = int.Parse(parts[1])-1;
				listFreq[source,i] = parseMegaherz(parts[2], parts[3]);

				// Field 4 is the attenuation; its semicolon must be stripped before parsing. The
				// actual frequency is taken from fields 7 and 8.
				parts[4] = parts[4].Replace(";", "");
				listAtten[source,i] = parseDecimal(parts[4]);
				listFreqActual[source,i] = parseMegaherz(parts[7], parts[8]);
				
				line = sr.ReadLine();
			}
		}
		if (ListChange != null)
			ListChange(this, EventArgs.Empty);
	}
	#endregion



	//===========================================================
	// Utilities
	#region Utilities


	public class RefFreq5009
	{
		public const decimal refFreqMax = 100.0000M;
		public const decimal refFreqMin = 5.0000M;
		public const decimal Default = 20.0000M;
	}
	public class RefFreq5009b
	{
		public const decimal refFreqMax = 100.0000M;
		public const decimal refFreqMin = 5.0000M;
		public const decimal Default = 10.000000M;
	}

	public class PFD5009
	{
		public const decimal Default = 40.0000M;
		public const decimal Min = 1.0000M;
		public const decimal OptimumMin = 20.0000M;
		public const decimal Max = 140.0000M;
	}
	public class PFD5009b
	{
		public const decimal Default = 60M;
		public const decimal Min = 60M;
		public const decimal OptimumMin = 60M;
		public const decimal Max = 70M;
	}

	/// synthesizer output modes
	public enum synthMode
	{
		/// <summary>
		/// The member order matches synthModeList, so CW is 0, Sweep 1 and List 2, the indexes the
		/// MODE line puts into modeBox.
		/// </summary>
		CW, Sweep, List
	}
	#endregion


	/// <summary>
	/// -1 until a source-select line is parsed; DallQuery resets it before each full read.
	/// </summary>
	int sourceIndex = -1;


	public int[] FracInt = new int[2];
	public string[] FracIntText = new string[2];
	public int[] N = new int[2];
	public int[] frac = new int[2];
	public int[] spurMode = new int[2];
	public string[] spurModeText = new string[2];

	public int[] Mux = new int[2];
	public string[] MuxText = new string[2];

	public int[] refDoubler = new int[2];
	public string[] refDoublerText = new string[2];
	public int[] refDivider = new int[2];
	public string[] refDividerText = new string[2];
	public int[] R_Divider = new int[2];
	public string[] chargePumpCurrentText = new string[2];
	public int[] LDF = new int[2];
	public int[] LDP = new int[2];
	public int[] powerOn = new int[2];
	public string[] powerOnText = new string[2];

	public int[] TRI = new int[2];
	public int[] VCO = new int[2];
	public string[] VCOtext = new string[2];
	public int[] VCO_Divider = new int[2];
	public int[] CDM = new int[2];
	public decimal[] CDIV = new decimal[2];
	public string[] CDIVtext = new string[2];
	public int[] feedback = new int[2];
	public string[] feedbackText = new string[2];

	public int[] rfPowerLevel = new int[2];
	public string[] rfPowerLevelText = new string[2];

	public string[] synthModeText = new string[2];
	public int polls = 0;
	public int clock = 0;
	public string[] sourceName = new string[2];

	public decimal[] freqRequested=new decimal[2];


	public string[] freqText = new string[2];
	public string[] freqStepText = new string[2];
	public string[] offsetText = new string[2];
	public string[] AmModulationText = new string[2];
	public string[] AmFreqText = new string[2];
	public string[] PfdText = new string[2];
	public string[] attenText = new string[2];


	public int[]   RFenabled = new int[2];
	public string[] RFenabledText = new string[2];
	public string[] sweepStartText = new string[2];
	public string[] sweepStopText = new string[2];
	public string[] sweepStepText = new string[2];
	public string[] sweepRateText = new string[2];
	public string[] sweepRetraceText = new string[2];
	public string[] triggerModeText = new string[2];
	public string[] sweepRunningText = new string[2];


	/// <summary>
	/// The list tables hold 32 entries for each source, indexed as [source, entry number minus
	/// one].
	/// </summary>
	public decimal[,] listFreq = new decimal[2,32];
	public decimal[,] listFreqActual = new decimal[2,32];
	public decimal[,] listAtten = new decimal[2,32];
	/// <summary>
	/// Holds six raw register words for each source, as [source, word], filled from hex text and
	/// decoded by extractRegisterValues.
	/// </summary>
	public int[,] register = new int[2,6];



}
