/// <summary>
/// Plain data record of four public integers (roster, index, reqHigh, reqTotal) with no behaviour.
/// </summary>
public class Unlockable
{
	public int roster;
	public int index;
	public int reqHigh;
	public int reqTotal;
}
