/// <summary>
/// The board is 8 by 8 blocks. BoardWidth 11.14 equals 8 blocks of 1.28 plus 9 gaps of 0.1, and
/// each centre is half of that.
/// </summary>
public class Constants {
	public const int GameWidth = 8;
	public const int GameHeight = 8;

	public const float BlockSize = 1.28f;
	public const float BlockSizeHalf = 0.64f;
	public const float BlockGap = 0.1f;
	public const float BlockGapHalf = 0.05f;
	public const float BoardWidth = 11.14f;
	public const float BoardHeight = 11.14f;
	public const float BoardHorizontalCenter = 5.57f;
	public const float BoardVerticalCenter = 5.57f;

	public const int SourceCount = 4;	
}
