using System;
using System.Collections.Generic;

namespace ExifLibrary
{
	/// <summary>
	/// 	This class holds the known EXIF tag names.
	/// </summary>
	public class ExifTagDictionary
	{
		public const uint ExifVersionNumber = 131584;
		public const uint GpsVersionID = 33685504;
		/// <summary>
		/// Shared by every caller and null until the first GetName call or an explicit
		/// CreateDictionary call fills it.
		/// </summary>
		static Dictionary<int, string> mDictionary;
		
		//--------------------------------------------------------------
		/// <summary>
		/// 	This method returns the name of tag given.
		/// </summary>
		/// <param name="tag"> The tag. </param>
		/// <returns>
		/// 	A string containing name of the given tag number. Returns the tag argument if the tag is not found.
		/// </returns>
		public static string GetName(int tag)
		{
			if (mDictionary == null)
			{
				CreateDictionary();
			}

			string name = "";
			// Unknown tags come back as their decimal number, e.g. tag 0xC4A5 gives "50341". Every
			// name in the table contains letters, so an all-digit result means the tag was not
			// found.
			if (mDictionary.ContainsKey(tag))
			{
				name = mDictionary[tag];
			}
			else
			{
				name = tag.ToString();
			}
			return name;
		}

		//--------------------------------------------------------------
		/// <summary>
		/// 	This method builds a dictionary of known EXIF tags.
		/// </summary>

		public static void CreateDictionary()
		{
			// Each call builds a fresh dictionary and drops the previous one. Dictionary.Add
			// throws on a duplicate key, so every tag number may appear only once across all of
			// the groups below.
			mDictionary = new Dictionary<int, string>();

			// EXIF tags:
			//--------------------------------------------------------------
			// Sub IFD tags

			mDictionary.Add(0x8769, "ExifIFD");
			// In EXIF these tags hold offsets to nested directories rather than picture data. They
			// are named here so that such entries can be recognised while reading.
			mDictionary.Add(0x8825, "GPSIFD");
			mDictionary.Add(0xA005, "InteroperabilityIFD");

			//--------------------------------------------------------------
			// Start Main Image File Tags
			//
			// 0x0100 ImageWidth M USHORT N
			// 0x0101 ImageHeight M USHORT N
			// 0x0102 BitsPerSample O USHORT 3
			// 0x0103 Compression M USHORT N
			// 0x0106 PhotometricInterpretation M USHORT N
			// 0x010E ImageDescription O STRING Any
			// 0x010F Make O STRING Any
			// 0x0110 Model O STRING Any
			// 0x0111 StripOffsets M USHORT or ULONG N
			// 0x0112 Orientation O USHORT 1
			// 0x0115 SampleperPixel M USHORT 3
			// 0x0116 RowsPerStrip M USHORT or ULONG N
			// 0x011A XResolution M URATIONAL 1
			// 0x011B YResolution M URATIONAL 1
			// 0x011C PlanarConfiguration M USHORT 1
			// 0x0128 ResolutionUnit M USHORT 2 or 3
			// 0x012D TransferFunction O USHORT 3x256
			// 0x0131 Software O STRING Any
			// 0x0132 DateTime O STRING 20
			// 0x013B Artist O STRING Any
			// 0x013E WhitePoint O RATIONAL 2
			// 0x013F PrimaryChromaticities O RATIONAL 6
			// 0x0201 JPEGInterchangeFormat O ULONG N
			// 0x0202 JPEGInterchangeFormatLng O ULONG N
			// 0x0211 YCbCrCoefficients O RATIONAL 3
			// 0x0212 YCbCrSubSampling O USHORT 2
			// 0x0213 YCbCrPositioning O USHORT 1
			// 0x0214 ReferenceBlackWhite O RATIONAL 6
			// 0x8298 Copyright O STRING Any

			mDictionary.Add(0x0100, "ImageWidth");
			mDictionary.Add(0x0101, "ImageHeight");
			mDictionary.Add(0x0102, "BitsPerSample");
			mDictionary.Add(0x0103, "Compression");
			// The string passed to Add is what GetName returns. Where it differs from the
			// reference comment above, callers see the Add spelling.
			mDictionary.Add(0x0106, "PhotoMetricInterperation");
			mDictionary.Add(0x010E, "ImageDescription");
			mDictionary.Add(0x010F, "Make");
			mDictionary.Add(0x0110, "Model");
			mDictionary.Add(0x0111, "StripOffsets");
			mDictionary.Add(0x0112, "Orientation");
			mDictionary.Add(0x0115, "SamplesPerPixel");
			mDictionary.Add(0x0116, "RowsPerTrip");
			mDictionary.Add(0x011A, "XResolution");
			mDictionary.Add(0x011B, "YResolution");
			mDictionary.Add(0x011C, "PlanarConfiguration");
			mDictionary.Add(0x0128, "ResolutionUnit");
			mDictionary.Add(0x012D, "TransferFunction");
			mDictionary.Add(0x0131, "Software");
			mDictionary.Add(0x0132, "DateTime");
			mDictionary.Add(0x013B, "Artist");
			mDictionary.Add(0x013E, "WhitePoint");
			mDictionary.Add(0x013F, "PrimaryChromaticities");
			mDictionary.Add(0x0201, "JPEGInterchangeFormat");
			mDictionary.Add(0x0202, "JPEGInterchangeFormatLength");
			mDictionary.Add(0x0211, "YCbCrCoefficients");
			mDictionary.Add(0x0212, "YCbCrSubSampling");
			mDictionary.Add(0x0213, "YCbCrPositioning");
			mDictionary.Add(0x0214, "ReferenceBlackWhite");
			mDictionary.Add(0x8298, "Copyright");

			//--------------------------------------------------------------
			// Start main EXIF Tags
			//
			// 0x9000 ExifVersion M UNDEFINED 4
			// 0xA000 FlashpixVersion M UNDEFINED 4
			// 0xA001 ColorSpace M USHORT 1
			// 0x9101 ComponetsConfiguration M UNDEFINED 4
			// 0x9102 CompressedBitsPerPixel O URATIONAL 1
			// 0xA002 PixelXDimension M USHORT or ULONG N
			// 0xA003 PixelYDimension M USHORT or ULONG N
			// 0x927C MakerNote O UNDEFINED Any
			// 0x9286 UserComment O UNDEFINED Any
			// 0xA004 RelatedSoundFile O STRING 13
			// 0x9003 DateTimeOriginal O STRING 20
			// 0x9004 DateTimeDigitized O STIRNG 20
			// 0x9290 SubSecTime O STRING Any
			// 0x9291 SubSecTimeOriginal O STRING Any
			// 0x9292 SubSecTimeDigitized O STRING Any

			mDictionary.Add(0x9000, "ExifVersion");
			mDictionary.Add(0xA000, "FlashPixVersion");
			mDictionary.Add(0xA001, "ColorSpaceInformation");
			mDictionary.Add(0x9101, "ComponentsConfiguration");
			mDictionary.Add(0x9102, "CompressedBitsPerPixel");
			mDictionary.Add(0xA002, "PixelXDimension");
			mDictionary.Add(0xA003, "PixelYDimension");
			mDictionary.Add(0x927C, "MakerNote");
			mDictionary.Add(0x9286, "UserComment");
			mDictionary.Add(0xA004, "RelatedSoundFile");
			mDictionary.Add(0x9003, "DateTimeOriginal");
			mDictionary.Add(0x9004, "DateTimeDigitized");
			mDictionary.Add(0x9290, "SubSecTime");
			mDictionary.Add(0x9291, "SubSecTimeOriginal");
			mDictionary.Add(0x9292, "SubSecTimeDigitized");

			// 0x829A ExposureTime O URATIONAL 1
			// 0x829D FNumber O URATIONAL 1
			// 0x8822 ExposureProgram O USHORT 1
			// 0x8824 SpectralSensitivity O STRING Any
			// 0x8827 ISOSpeedRatings O USHORT N
			// 0x8828 OECF O UNDEFINED Any
			// 0x9201 ShutterSpeedValue O SRATIONAL 1
			// 0x9202 ApertureValue O URATIONAL 1
			// 0x9203 BrightnessValue O SRATIONAL 1
			// 0x9204 ExposureBiasValue O SRATIONAL 1
			// 0x9205 MaxApertureValue O URATIONAL 1
			// 0x9206 SubjectDistance O URATIONAL 1
			// 0x9207 MeteringMode O USHORT 1
			// 0x9208 LightSource O USHORT 1
			// 0x9209 Flash M USHORT 1
			// 0x920A FocalLength M URATIONAL 1
			// 0x9214 SubjectArea O USHORT 2, 3, or 4
			// 0xA20B FlashEnergy O URATIONAL 1
			// 0xA20C SpatialFrequencyResponse O UNDEFINED Any
			// 0xA20E FocalPlaneXResolution O URATIONAL 1
			// 0xA20F FocalPlaneYResolution O URATIONAL 1
			// 0xA210 FocalPlaneResolutionUnit O USHORT 1
			// 0xA214 SubjectLocation O USHORT 2
			// 0xA215 ExposureIndex O URATIONAL 1
			// 0xA217 SensingMethod O USHORT 1
			// 0xA300 FileSource O UNDEFINED 1
			// 0xA301 SceneType O UNDEFINED 1
			// 0xA302 CFPattern O UNDEFINED Any
			// 0xA401 CustomRendered O USHORT 1
			// 0xA402 ExposureMode M USHORT 1
			// 0xA403 WhiteBalance M USHORT 1
			// 0xA404 DigitalZoomRatio O URATIONAL 1
			// 0xA405 FocalLengthIn35mmFilm O USHORT 1
			// 0xA406 SceneCaptureType O USHORT 1
			// 0xA407 GainControl O USHORT 1
			// 0xA408 Contrast O USHORT 1
			// 0xA409 Saturation O USHORT 1
			// 0xA40A Sharpness O USHORT 1
			// 0xA40B DeviceSettingDescription O UNDEFINED Any
			// 0xA40C SubjectDistanceRange O USHORT 1

			mDictionary.Add(0x829A, "ExposureTime");
			mDictionary.Add(0x829D, "FNumber");
			mDictionary.Add(0x8822, "ExposureProgram");
			mDictionary.Add(0x8824, "SpectralSensitivity");
			mDictionary.Add(0x8827, "ISOSpeedRatings");
			mDictionary.Add(0x8828, "OECF");
			mDictionary.Add(0x9201, "ShutterSpeedValue");
			mDictionary.Add(0x9202, "ApertureValue");
			mDictionary.Add(0x9203, "BrightnessValue");
			mDictionary.Add(0x9204, "ExposureBiasValue");
			mDictionary.Add(0x9205, "MaxApertureValue");
			mDictionary.Add(0x9206, "SubjectDistance");
			mDictionary.Add(0x9207, "MeteringMode");
			mDictionary.Add(0x9208, "LightSource");
			mDictionary.Add(0x9209, "Flash");
			mDictionary.Add(0x920A, "FocalLength");
			mDictionary.Add(0x9214, "SubjectArea");
			mDictionary.Add(0xA20B, "FlashEnergy");
			mDictionary.Add(0xA20C, "SpatialFrequencyResponse");
			mDictionary.Add(0xA20E, "FocalPlaneXResolution");
			mDictionary.Add(0xA20F, "FocalPlaneYResolution");
			mDictionary.Add(0xA210, "FocalPlaneResolutionUnit");
			mDictionary.Add(0xA214, "SubjectLocation");
			mDictionary.Add(0xA215, "ExposureIndex");
			mDictionary.Add(0xA217, "SensingMethod");
			mDictionary.Add(0xA300, "FileSource");
			mDictionary.Add(0xA301, "SceneType");
			mDictionary.Add(0xA302, "CFAPattern");
			mDictionary.Add(0xA401, "CustomRendered");
			mDictionary.Add(0xA402, "ExposureMode");
			mDictionary.Add(0xA403, "WhiteBalance");
			mDictionary.Add(0xA404, "DigitalZoomRatio");
			mDictionary.Add(0xA405, "FocalLengthIn35mmFilm");
			mDictionary.Add(0xA406, "SceneCaptureType");
			mDictionary.Add(0xA407, "GainControl");
			mDictionary.Add(0xA408, "Contrast");
			mDictionary.Add(0xA409, "Saturation");
			mDictionary.Add(0xA40A, "Sharpness");
			mDictionary.Add(0xA40B, "DeviceSettingDescription");
			mDictionary.Add(0xA40C, "SubjectDistanceRange");

			//--------------------------------------------------------------
			// Start GPS Info
			//
			// 0x0000 GPSVersion M BYTE 4
			// 0x0001 GPSLatitudeRef M ASCII 2
			// 0x0002 GPSLatitude M URATIONAL 3
			// 0x0003 GPSLongitudeRef M ASCII 2
			// 0x0004 GPSLongitude M URATIONAL 3
			// 0x0005 GPSAltitudeRef M BYTE 1
			// 0x0006 GPSAltitude M URATIONAL 1
			// 0x0007 GPSTimeStamp M URATIONAL 3
			// 0x0008 GPSSatellites O ASCII Any
			// 0x0009 GPSStatus O ASCII 2
			// 0x000A GPSMeasureMode M ASCII 2
			// 0x000B GPSDOP O URATIONAL 1
			// 0x000C GPSSpeedRef O ASCII 2
			// 0x000D GPSSpeed O URATIONAL 1
			// 0x000E GPSTrackRef O ASCII 2
			// 0x000F GPSTrack O URATIONAL 1
			// 0x0010 GPSImageDirectionRef O ASCII 2
			// 0x0011 GPSImageDirection O URATIONAL 1
			// 0x0012 GPSMapDatum O ASCII Any
			// 0x0013 GPSDestLatitudeRef O ASCII 2
			// 0x0014 GPSDestLatitude O URATIONAL 3
			// 0x0015 GPSDestLongitudeRef O ASCII Any
			// 0x0016 GPSDestLongitude O URATIONAL 3
			// 0x0017 GPSDestBearingRef O ASCII 2
			// 0x0018 GPSDestBearing URATIONAL 1
			// 0x0019 GPSDestDistanceRef O ASCII 2
			// 0x001A GPSDestDistance O URATIONAL 1
			// 0x001B GPSProcessingMethod O UNDEFINED Any
			// 0x001C GPSAreaInformation O UNDEFINED Any
			// 0x001D GPSDateStamp 10
			// 0x001E GPSDifferential O USHORT 1

			mDictionary.Add(0x0000, "GPSVersionID");
			// GPS tag numbers start at 0x0000, so they are far from the main tags, which start at
			// 0x0100. The name is looked up by number alone, with no regard to which directory the
			// tag came from. Any new tag that reuses one of these numbers would make Add throw.
			mDictionary.Add(0x0001, "GPSLatitudeRef");
			mDictionary.Add(0x0002, "GPSLatitude");
			mDictionary.Add(0x0003, "GPSLongitudeRef");
			mDictionary.Add(0x0004, "GPSLongitude");
			mDictionary.Add(0x0005, "GPSAltitudeRef");
			mDictionary.Add(0x0006, "GPSAltitude");
			mDictionary.Add(0x0007, "GPSTimeStamp");
			mDictionary.Add(0x0008, "GPSSatellites");
			mDictionary.Add(0x0009, "GPSStatus");
			mDictionary.Add(0x000A, "GPSMeasureMode");
			mDictionary.Add(0x000B, "GPSDOP");
			mDictionary.Add(0x000C, "GPSSpeedRef");
			mDictionary.Add(0x000D, "GPSSpeed");
			mDictionary.Add(0x000E, "GPSTrackRef");
			mDictionary.Add(0x000F, "GPSTrack");
			mDictionary.Add(0x0010, "GPSImgDirectionRef");
			mDictionary.Add(0x0011, "GPSImgDirection");
			mDictionary.Add(0x0012, "GPSMapDatum");
			mDictionary.Add(0x0013, "GPSDestLatitudeRef");
			mDictionary.Add(0x0014, "GPSDestLatitude");
			mDictionary.Add(0x0015, "GPSDestLongitudeRef");
			mDictionary.Add(0x0016, "GPSDestLongitude");
			mDictionary.Add(0x0017, "GPSDestBearingRef");
			mDictionary.Add(0x0018, "GPSDestBearing");
			mDictionary.Add(0x0019, "GPSDistanceRef");
			mDictionary.Add(0x001A, "GPSDistance");
			mDictionary.Add(0x001B, "GPSProcessingMethod");
			mDictionary.Add(0x001C, "GPSAreaInformation");
			mDictionary.Add(0x001D, "GPSDateStamp");
			mDictionary.Add(0x001E, "GPSDifferential");

			// These are not EXIF standards
			//--------------------------------------------------------------
			// Windows Live Photo Gallery
			mDictionary.Add(0x4746, "Rating_Windows");
			// These numbers are outside the EXIF set. They are listed so GetName shows a readable
			// name instead of a bare number.
			mDictionary.Add(0x4749, "RatingPercent_Windows");
			mDictionary.Add(0x9C9B, "Title_Windows");

			// This is a standard EXIF tag, even though it sits among the non-standard entries.
			mDictionary.Add(0xA420, "ImageUniqueID");

			//--------------------------------------------------------------
			// Non standard tags
			// Use this when writing to an image, this is the only way to go
			// http://www.exiv2.org/tags.html
			//
			// PICARD_PADDING = 59932 = 0xEA1C = EXIF padding location

			mDictionary.Add(0xEA1C, "Padding");

		}
	}
}
