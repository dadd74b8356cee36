/// <summary>
/// Four loop list layouts: horizontal or vertical, each as a list or a grid.
/// </summary>
public enum LoopListExampleType {
	HorizonList,
	HorizonGrid,
	VerticalList,
	VerticalGrid,
}
