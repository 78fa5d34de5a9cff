/// <summary>
/// Values count up from Top = 1 to Multi = 11, and PlaceBoundTop is fixed at 99.
/// </summary>
public enum LCLayers{
	Top=1,
	Bottom,
	SilkTop,
	SilkBot,
	PastTop,
	PastBot,
	SoldTop,
	SoldBot,
	Ratline,
	Outline,
	Multi,
	PlaceBoundTop=99
}
