/// <summary>
/// Pairs a page number with a time value, both set by the constructor.
/// </summary>
public class CurrentPlayTime
{
    public int page;
    public int time;
    public CurrentPlayTime(int page, int time)
    {
        this.page = page;
        this.time = time;
    }
}
