/// <summary>
/// Data holder for animation, cell, ep, page and src, set in constructor order; the parameterless
/// constructor leaves defaults.
/// </summary>
public class PlayParam
{
    public bool animation;
    public int cell;
    public string ep;
    public int page;
    public string src;
    public PlayParam(bool animation, int cell, string ep, int page, string src)
    {
        this.animation = animation;
        this.cell = cell;
        this.ep = ep;
        this.page = page;
        this.src = src;
    }

    public PlayParam() { }
}
