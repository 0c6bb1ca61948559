using System;
using System.Globalization;
using System.Text;

namespace JalsaBex.Common.BIMModeling
{
	/// <summary>
	/// Converts element ids between the formats of <see cref="ElementIdFormat"/>.
	/// <para>An IFC guid is a 128 bit GUID, written either in its 36 character form (8-4-4-4-12 hex digits)
	/// or in the 22 character form of IFC files (IFC base 64: the first character holds 2 bits, the 21 others 6 bits each,
	/// most significant first, from the bytes in the order the 32 hex digits are written).</para>
	/// <para>A Revit UniqueId is a 36 character episode GUID, a '-' and the element id in 8 hex digits.
	/// The IFC guid Revit exports for an element is its episode GUID whose last 8 hex digits are XOR-ed with the element id.</para>
	/// <para>A Revit element id may also be given as a decimal integer.</para>
	/// </summary>
	public static class GuidConverter
	{
		/// <summary>
		/// A character's position in this string is its 6 bit value, so the order must match the
		/// alphabet IFC files use.
		/// </summary>
		private const string IfcBase64Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
		private const string HexDigits = "0123456789abcdef";

		private const int ShortIfcGuidLength = 22;
		private const int LongGuidLength = 36;
		/// <summary>
		/// 36 + 1 + 8 = 45 characters.
		/// </summary>
		private const int RevitUniqueIdLength = LongGuidLength + 1 + 8;
		private const int GuidByteCount = 16;

		/// <summary>
		/// Value of each ASCII character in the IFC base 64 alphabet, -1 for the characters outside of it.
		/// </summary>
		private static readonly int[] IfcBase64Values = CreateIfcBase64Values();

		/// <summary>
		/// Finds the format of an element id.
		/// </summary>
		/// <param name="id">The element id.</param>
		/// <returns><see cref="ElementIdFormat.RevitIfc"/> for a Revit UniqueId, <see cref="ElementIdFormat.IfcLongGuid"/> for a 36 character GUID,
		/// <see cref="ElementIdFormat.IfcShortGuid"/> for a 22 character IFC guid, <see cref="ElementIdFormat.Revit"/> for a decimal Revit element id,
		/// otherwise <see cref="ElementIdFormat.Unknown"/>.</returns>
		public static ElementIdFormat AutoDetectFormat(string id)
		{
			// The three string formats differ in length (45, 36 and 22), but the short guid check
			// must run before the decimal one: "0000000000000000000012" is 22 valid characters and
			// would also parse as the integer 12.
			if (IsValidRevitUniqueId(id))
			{
				return ElementIdFormat.RevitIfc;
			}

			if (IsValidLongIfcGuid(id))
			{
				return ElementIdFormat.IfcLongGuid;
			}

			if (IsValidShortIfcGuid(id))
			{
				return ElementIdFormat.IfcShortGuid;
			}

			if (TryParseDecimalElementId(id, out int _))
			{
				return ElementIdFormat.Revit;
			}

			return ElementIdFormat.Unknown;
		}

		/// <summary>
		/// Converts an element id, whose format is detected, to the target format.
		/// </summary>
		/// <param name="id">A Revit UniqueId, an IFC guid (36 or 22 characters) or a decimal Revit element id.</param>
		/// <param name="targetFormat">The format to convert to.</param>
		/// <returns>The id in the target format, or null when the id cannot be converted to it.</returns>
		public static string Convert(string id, ElementIdFormat targetFormat)
		{
			return Convert(id, targetFormat, (string) null);
		}

		/// <summary>
		/// Converts an element id, whose format is detected, to the target format, knowing the Revit element id
		/// the element had when it was exported to IFC.
		/// </summary>
		/// <param name="id">A Revit UniqueId, an IFC guid (36 or 22 characters) or a decimal Revit element id.</param>
		/// <param name="targetFormat">The format to convert to.</param>
		/// <param name="revitElementId">The decimal Revit element id of the element that exported the IFC guid <paramref name="id"/>, or null when not known.
		/// Used to rebuild the Revit UniqueId; ignored when <paramref name="id"/> holds its own element id (a Revit UniqueId or a decimal id).</param>
		/// <returns>The id in the target format, or null when the id cannot be converted to it.</returns>
		public static string Convert(string id, ElementIdFormat targetFormat, string revitElementId)
		{
			ParsedId parsedId = Parse(id, ElementIdFormat.Unknown);
			if (parsedId == null)
			{
				return null;
			}

			// The given element id is used only when the id holds none of its own; one that does
			// not parse is ignored, not an error.
			if (parsedId.ElementId == null && revitElementId != null && TryParseDecimalElementId(revitElementId, out int elementId))
			{
				parsedId.ElementId = elementId;
			}

			return Format(parsedId, targetFormat);
		}

		/// <summary>
		/// Converts a GUID, taken as an IFC guid, to the target format, knowing the Revit element id
		/// the element had when it was exported to IFC.
		/// </summary>
		/// <param name="id">The IFC guid.</param>
		/// <param name="targetFormat">The format to convert to.</param>
		/// <param name="revitElementId">The decimal Revit element id of the element that exported the IFC guid, or null when not known.</param>
		/// <returns>The id in the target format, or null when the id cannot be converted to it.</returns>
		public static string Convert(Guid id, ElementIdFormat targetFormat, string revitElementId)
		{
			// "D" gives the 36 character form, which is read back in the order it is written, not
			// in the byte order of Guid.ToByteArray.
			return Convert(id.ToString("D"), targetFormat, revitElementId);
		}

		/// <summary>
		/// Converts an element id given in the source format to the target format.
		/// </summary>
		/// <param name="id">The element id.</param>
		/// <param name="sourceFormat">The format of <paramref name="id"/>; <see cref="ElementIdFormat.Unknown"/> to detect it.
		/// <see cref="ElementIdFormat.JalsaBex"/> accepts a Revit UniqueId or an IFC long guid.</param>
		/// <param name="targetFormat">The format to convert to.</param>
		/// <returns>The id in the target format, or null when the id is not in the source format or cannot be converted to the target format.</returns>
		public static string Convert(string id, ElementIdFormat sourceFormat, ElementIdFormat targetFormat)
		{
			ParsedId parsedId = Parse(id, sourceFormat);
			return parsedId != null ? Format(parsedId, targetFormat) : null;
		}

		/// <summary>
		/// Gets the Revit element id held in an element id.
		/// </summary>
		/// <param name="id">A Revit UniqueId (the element id is its last 8 hex digits) or a decimal Revit element id.</param>
		/// <returns>The Revit element id, or null when the id holds none (an IFC guid, an unknown format).</returns>
		public static int? ExtractRevitElementId(string id)
		{
			return Parse(id, ElementIdFormat.Unknown)?.ElementId;
		}

		/// <summary>
		/// Tells whether the id is a Revit UniqueId: a 36 character GUID, a '-' and 8 hex digits.
		/// </summary>
		public static bool IsValidRevitUniqueId(this string id)
		{
			return id != null
				&& id.Length == RevitUniqueIdLength
				&& id[LongGuidLength] == '-'
				&& IsHexDigits(id, LongGuidLength + 1, 8)
				&& IsValidLongIfcGuid(id.Substring(0, LongGuidLength));
		}

		/// <summary>
		/// Tells whether the id is an IFC guid in its 36 character form (8-4-4-4-12 hex digits).
		/// </summary>
		public static bool IsValidLongIfcGuid(string id)
		{
			return id != null
				&& id.Length == LongGuidLength
				&& id[8] == '-' && id[13] == '-' && id[18] == '-' && id[23] == '-'
				&& IsHexDigits(id, 0, 8)
				&& IsHexDigits(id, 9, 4)
				&& IsHexDigits(id, 14, 4)
				&& IsHexDigits(id, 19, 4)
				&& IsHexDigits(id, 24, 12);
		}

		/// <summary>
		/// Tells whether the id is an IFC guid in its 22 character form: IFC base 64 characters, the first one from 0 to 3.
		/// </summary>
		private static bool IsValidShortIfcGuid(string id)
		{
			// 22 characters carry 2 + 21 × 6 = 128 bits, so the first one may only hold 0 to 3. A
			// first character outside the alphabet (-1) passes here and fails in the loop.
			if (id == null || id.Length != ShortIfcGuidLength || GetIfcBase64Value(id[0]) > 3)
			{
				return false;
			}

			foreach (char character in id)
			{
				if (GetIfcBase64Value(character) < 0)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Reads an element id in the source format (<see cref="ElementIdFormat.Unknown"/> to detect it); null when it is not in that format.
		/// </summary>
		private static ParsedId Parse(string id, ElementIdFormat sourceFormat)
		{
			// Detection runs even when a source format is given, which only filters the result;
			// aliases such as Ifc equal IfcLongGuid and so match it.
			ElementIdFormat detectedFormat = AutoDetectFormat(id);
			bool matchesSource;
			switch (sourceFormat)
			{
				case ElementIdFormat.Unknown:
					matchesSource = detectedFormat != ElementIdFormat.Unknown;
					break;
				case ElementIdFormat.JalsaBex:
					matchesSource = detectedFormat == ElementIdFormat.RevitIfc || detectedFormat == ElementIdFormat.IfcLongGuid;
					break;
				default:
					matchesSource = detectedFormat == sourceFormat;
					break;
			}

			if (!matchesSource)
			{
				return null;
			}

			switch (detectedFormat)
			{
				case ElementIdFormat.RevitIfc:
					// The 8 hex digits are read as unsigned and kept as their bits, so "ffffffff"
					// gives -1. XOR-ing the episode GUID with the id gives back the IFC guid Revit
					// exported.
					int elementId = unchecked((int) uint.Parse(id.Substring(LongGuidLength + 1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture));
					byte[] ifcGuid = ParseLongGuid(id.Substring(0, LongGuidLength));
					XorElementId(ifcGuid, elementId);
					return new ParsedId { IfcGuid = ifcGuid, ElementId = elementId };
				case ElementIdFormat.IfcLongGuid:
					return new ParsedId { IfcGuid = ParseLongGuid(id) };
				case ElementIdFormat.IfcShortGuid:
					return new ParsedId { IfcGuid = DecompressShortGuid(id) };
				case ElementIdFormat.Revit:
					// This cannot fail, because detection already parsed this id.
					TryParseDecimalElementId(id, out int decimalElementId);
					return new ParsedId { ElementId = decimalElementId };
				default:
					return null;
			}
		}

		/// <summary>
		/// Writes a read element id in the target format; null when it does not hold what that format needs.
		/// </summary>
		private static string Format(ParsedId parsedId, ElementIdFormat targetFormat)
		{
			switch (targetFormat)
			{
				case ElementIdFormat.IfcShortGuid:
					// A decimal element id alone holds no IFC guid, so it gives null here.
					return parsedId.IfcGuid != null ? CompressToShortGuid(parsedId.IfcGuid) : null;
				case ElementIdFormat.IfcLongGuid:
					return parsedId.IfcGuid != null ? FormatLongGuid(parsedId.IfcGuid) : null;
				case ElementIdFormat.Revit:
					return parsedId.ElementId?.ToString(CultureInfo.InvariantCulture);
				case ElementIdFormat.RevitIfc:
					return FormatRevitUniqueId(parsedId);
				case ElementIdFormat.JalsaBex:
					// There is no fallback when the element id is known but the IFC guid is not: a
					// decimal id gives null.
					return parsedId.ElementId != null
						? FormatRevitUniqueId(parsedId)
						: parsedId.IfcGuid != null ? FormatLongGuid(parsedId.IfcGuid) : null;
				default:
					return null;
			}
		}

		/// <summary>
		/// Writes the Revit UniqueId of an element: its IFC guid with the last 8 hex digits XOR-ed with the element id (the episode GUID),
		/// a '-' and the element id in 8 hex digits; null when the IFC guid or the element id is not known.
		/// </summary>
		private static string FormatRevitUniqueId(ParsedId parsedId)
		{
			if (parsedId.IfcGuid == null || parsedId.ElementId == null)
			{
				return null;
			}

			int elementId = parsedId.ElementId.Value;
			// Cloned so that the XOR does not change the IFC guid held by parsedId.
			byte[] episodeGuid = (byte[]) parsedId.IfcGuid.Clone();
			XorElementId(episodeGuid, elementId);
			// A negative id comes out as its 32 bit pattern, -1 as "ffffffff", which Parse reads
			// back to the same id.
			return FormatLongGuid(episodeGuid) + "-" + unchecked((uint) elementId).ToString("x8", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// XORs the last 4 bytes (the last 8 hex digits) of a GUID with an element id, most significant byte first.
		/// </summary>
		private static void XorElementId(byte[] guidBytes, int elementId)
		{
			uint value = unchecked((uint) elementId);
			// XOR undoes itself, so the same call turns an episode GUID into the IFC guid and
			// back. For example, id 123456 is 0x0001E240, so bytes 12 to 15 are XOR-ed with 00 01
			// E2 40.
			guidBytes[12] ^= (byte) (value >> 24);
			guidBytes[13] ^= (byte) (value >> 16);
			guidBytes[14] ^= (byte) (value >> 8);
			guidBytes[15] ^= (byte) value;
		}

		/// <summary>
		/// Reads the 16 bytes of a valid 36 character GUID, in the order its hex digits are written.
		/// </summary>
		private static byte[] ParseLongGuid(string guid)
		{
			var bytes = new byte[GuidByteCount];
			int byteIndex = 0;
			for (int i = 0; i < guid.Length; i++)
			{
				if (guid[i] == '-')
				{
					continue;
				}

				// The input is already validated: each pair of hex digits is read at once, i++
				// skips the second one, and dashes fall only between pairs.
				bytes[byteIndex] = (byte) ((GetHexValue(guid[i]) << 4) | GetHexValue(guid[i + 1]));
				byteIndex++;
				i++;
			}

			return bytes;
		}

		/// <summary>
		/// Writes 16 bytes as a 36 character GUID in lower case hex digits.
		/// </summary>
		private static string FormatLongGuid(byte[] bytes)
		{
			var builder = new StringBuilder(LongGuidLength);
			for (int i = 0; i < bytes.Length; i++)
			{
				if (i == 4 || i == 6 || i == 8 || i == 10)
				{
					builder.Append('-');
				}

				// Output is always lower case, so an upper case input comes back in lower case.
				builder.Append(HexDigits[bytes[i] >> 4]);
				builder.Append(HexDigits[bytes[i] & 0x0F]);
			}

			return builder.ToString();
		}

		/// <summary>
		/// Writes 16 bytes as a 22 character IFC guid: the first byte gives 2 characters (2 and 6 bits),
		/// each of the next five groups of 3 bytes gives 4 characters of 6 bits.
		/// </summary>
		private static string CompressToShortGuid(byte[] bytes)
		{
			var builder = new StringBuilder(ShortIfcGuidLength);
			// 16 bytes = 1 + 5 × 3. The first byte gives 2 characters (its top 2 bits, then its
			// low 6), and each group of 3 bytes gives 4 characters, 2 + 5 × 4 = 22.
			builder.Append(IfcBase64Characters[bytes[0] >> 6]);
			builder.Append(IfcBase64Characters[bytes[0] & 0x3F]);
			for (int i = 1; i < GuidByteCount; i += 3)
			{
				int group = (bytes[i] << 16) | (bytes[i + 1] << 8) | bytes[i + 2];
				builder.Append(IfcBase64Characters[(group >> 18) & 0x3F]);
				builder.Append(IfcBase64Characters[(group >> 12) & 0x3F]);
				builder.Append(IfcBase64Characters[(group >> 6) & 0x3F]);
				builder.Append(IfcBase64Characters[group & 0x3F]);
			}

			return builder.ToString();
		}

		/// <summary>
		/// Reads the 16 bytes of a valid 22 character IFC guid, the reverse of <see cref="CompressToShortGuid"/>.
		/// </summary>
		private static byte[] DecompressShortGuid(string shortGuid)
		{
			var bytes = new byte[GuidByteCount];
			// Validation keeps the first value at 3 or below, so the result fits a byte: (3 << 6)
			// | 63 = 255.
			bytes[0] = (byte) ((GetIfcBase64Value(shortGuid[0]) << 6) | GetIfcBase64Value(shortGuid[1]));
			int characterIndex = 2;
			for (int i = 1; i < GuidByteCount; i += 3)
			{
				int group = 0;
				for (int j = 0; j < 4; j++)
				{
					group = (group << 6) | GetIfcBase64Value(shortGuid[characterIndex]);
					characterIndex++;
				}

				bytes[i] = (byte) (group >> 16);
				bytes[i + 1] = (byte) (group >> 8);
				bytes[i + 2] = (byte) group;
			}

			return bytes;
		}

		/// <summary>
		/// Reads a decimal Revit element id: an optional '-' and ASCII digits, within the range of <see cref="int"/>.
		/// </summary>
		private static bool TryParseDecimalElementId(string value, out int elementId)
		{
			elementId = 0;
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}

			// Digits are checked by hand so that int.TryParse never sees a '+', which
			// AllowLeadingSign would accept. A lone "-" is rejected.
			int firstDigit = value[0] == '-' ? 1 : 0;
			if (value.Length == firstDigit)
			{
				return false;
			}

			for (int i = firstDigit; i < value.Length; i++)
			{
				if (value[i] < '0' || value[i] > '9')
				{
					return false;
				}
			}

			// A value outside the int range, such as "2147483648", passes the digit check and
			// fails here.
			return int.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out elementId);
		}

		private static bool IsHexDigits(string value, int start, int count)
		{
			for (int i = start; i < start + count; i++)
			{
				if (GetHexValue(value[i]) < 0)
				{
					return false;
				}
			}

			return true;
		}

		private static int GetHexValue(char character)
		{
			if (character >= '0' && character <= '9')
			{
				return character - '0';
			}

			if (character >= 'a' && character <= 'f')
			{
				return character - 'a' + 10;
			}

			if (character >= 'A' && character <= 'F')
			{
				return character - 'A' + 10;
			}

			return -1;
		}

		private static int GetIfcBase64Value(char character)
		{
			// Characters past ASCII have no entry and count as outside the alphabet.
			return character < IfcBase64Values.Length ? IfcBase64Values[character] : -1;
		}

		private static int[] CreateIfcBase64Values()
		{
			var values = new int[128];
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = -1;
			}

			for (int i = 0; i < IfcBase64Characters.Length; i++)
			{
				values[IfcBase64Characters[i]] = i;
			}

			return values;
		}

		/// <summary>
		/// An element id once read: the IFC guid it stands for (for a Revit UniqueId, the one Revit exports) and the Revit element id, each when known.
		/// </summary>
		private sealed class ParsedId
		{
			public byte[] IfcGuid { get; set; }

			public int? ElementId { get; set; }
		}
	}
}
