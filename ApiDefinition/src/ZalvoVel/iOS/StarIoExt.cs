using ObjCRuntime;
using Foundation;
using UIKit;

namespace ZalvoVel.iOS
{
	// typedef enum {...} SCBAlignmentPosition;
	public enum SCBAlignmentPosition : uint
	{
		Left = 0,
		Center,
		Right
	}

	// typedef enum {...} SCBBarcodeSymbology;
	public enum SCBBarcodeSymbology : uint
	{
		/// <summary>
		/// The order fixes each value, so Code128 is 6 and Nw7 is 8. Keep it in step with the
		/// native symbology order.
		/// </summary>
		Upce = 0,
		Upca,
		Jan8,
		Jan13,
		Code39,
		Itf,
		Code128,
		Code93,
		Nw7
	}

	// typedef enum {...} SCBBarcodeWidth;
	public enum SCBBarcodeWidth : uint
	{
		/// <summary>
		/// Counting starts at zero, so each mode's value is one less than its number: Mode1 is 0
		/// and Mode9 is 8.
		/// </summary>
		Mode1 = 0,
		Mode2,
		Mode3,
		Mode4,
		Mode5,
		Mode6,
		Mode7,
		Mode8,
		Mode9
	}

	// typedef enum {...} SCBBitmapConverterRotation;
	public enum SCBBitmapConverterRotation : uint
	{
		Normal = 0,
		Right90,
		Left90,
		Rotate180
	}

	// typedef enum {...} SCBBlackMarkType;
	public enum SCBBlackMarkType : uint
	{
		Invalid = 0,
		Valid,
		ValidWithDetection
	}

	// typedef enum {...} SCBCodePageType;
	public enum SCBCodePageType : uint
	{
		Cp437 = 0,
		Cp737,
		Cp772,
		Cp774,
		Cp851,
		Cp852,
		Cp855,
		Cp857,
		Cp858,
		Cp860,
		Cp861,
		Cp862,
		Cp863,
		Cp864,
		Cp865,
		Cp866,
		Cp869,
		Cp874,
		Cp928,
		Cp932,
		Cp998,
		Cp999,
		Cp1001,
		Cp1250,
		Cp1251,
		Cp1252,
		Cp2001,
		Cp3001,
		Cp3002,
		Cp3011,
		Cp3012,
		Cp3021,
		Cp3041,
		Cp3840,
		Cp3841,
		Cp3843,
		Cp3844,
		Cp3845,
		Cp3846,
		Cp3847,
		Cp3848,
		/// <summary>
		/// Members with no explicit value take the previous value plus one, so Utf8 is 41 and Blank
		/// is 42. Inserting or reordering any code page above them would shift every later value
		/// sent to the native library.
		/// </summary>
		Utf8,
		Blank
	}

	// typedef enum {...} SCBCutPaperAction;
	public enum SCBCutPaperAction : uint
	{
		FullCut = 0,
		PartialCut,
		FullCutWithFeed,
		PartialCutWithFeed
	}

	// typedef enum {...} SCBFontStyleType;
	public enum SCBFontStyleType : uint
	{
		A = 0,
		B
	}

	// typedef enum {...} SCBInitializationType;
	public enum SCBInitializationType : uint
	{
		Command = 0
	}

	// typedef enum {...} SCBInternationalType;
	public enum SCBInternationalType : uint
	{
		Usa = 0,
		France,
		Germany,
		Uk,
		Denmark,
		Sweden,
		Italy,
		Spain,
		Japan,
		Norway,
		Denmark2,
		Spain2,
		LatinAmerica,
		Korea,
		Ireland,
		Legal
	}

	// typedef enum {...} SCBLogoSize;
	public enum SCBLogoSize : uint
	{
		Normal = 0,
		DoubleWidth,
		DoubleHeight,
		DoubleWidthDoubleHeight
	}

	// typedef enum {...} SCBPdf417Level;
	public enum SCBPdf417Level : uint
	{
		/// <summary>
		/// Each level's value equals its number, from Ecc0 as 0 to Ecc8 as 8.
		/// </summary>
		Ecc0 = 0,
		Ecc1,
		Ecc2,
		Ecc3,
		Ecc4,
		Ecc5,
		Ecc6,
		Ecc7,
		Ecc8
	}

	// typedef enum {...} SCBPeripheralChannel;
	public enum SCBPeripheralChannel : uint
	{
		No1 = 0,
		No2
	}

	// typedef enum {...} SCBQrCodeLevel;
	public enum SCBQrCodeLevel : uint
	{
		/// <summary>
		/// The levels run in order from L as 0 to H as 3.
		/// </summary>
		L = 0,
		M,
		Q,
		H
	}

	// typedef enum {...} SCBQrCodeModel;
	public enum SCBQrCodeModel : uint
	{
		No1 = 0,
		No2
	}

	// typedef enum {...} SCBSoundChannel;
	public enum SCBSoundChannel : uint
	{
		No1 = 0,
		No2
	}

	// typedef NS_ENUM (NSUInteger, StarIoExtCharacterCode) {...} StarIoExtCharacterCode;
	public enum StarIoExtCharacterCode : uint
	{
		None = 0,
		Standard,
		Japanese,
		SimplifiedChinese,
		TraditionalChinese
	}

	// typedef NS_ENUM (NSUInteger, StarIoExtEmulation) {...} StarIoExtEmulation;
	public enum StarIoExtEmulation : uint
	{
		/// <summary>
		/// None is 0 and the rest count up from it, so EscPos is 4 and StarPRNTL is 7. These
		/// numbers must keep matching the native emulation values that CreateCommandBuilder
		/// receives.
		/// </summary>
		None = 0,
		StarPRNT,
		StarLine,
		StarGraphic,
		EscPos,
		EscPosMobile,
		StarDotImpact,
		StarPRNTL
	}

	// @interface StarIoExt : NSObject
	[BaseType(typeof(NSObject))]
	interface StarIoExt
	{
		// +(ISCBBuilder * _Nonnull)createCommandBuilder:(enum StarIoExtEmulation)emulation;
		[Static]
		[Export("createCommandBuilder:")]
		ISCBBuilder CreateCommandBuilder(StarIoExtEmulation emulation);

		// + (NSString *)description;
		[Static]
		[Export("description")]
		string StarIoExtVersion { get; }
	}
}
