/// <summary>
/// Values count up from TopLayer = 1 to MultiLayer = 11, and PlaceBoundTop is fixed at 99.
/// </summary>
public enum LCLayers{
	TopLayer=1,
	BottomLayer,
	SilkTop,
	SilkBot,
	TopPaste,
	BottomPaste,
	TopSolderMask,
	BottomSolderMask,
	Ratline,
	Outline,
	MultiLayer,
	PlaceBoundTop=99
}
