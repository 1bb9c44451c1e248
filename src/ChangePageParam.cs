/// <summary>
/// Data holder for ep, page, totalPages, src and end; the constructor takes src before end, and the
/// parameterless one leaves every field at its default.
/// </summary>
public class ChangePageParam
{
    public string ep;
    public int page;
    public int totalPages;
    public bool end;
    public string src;

    public ChangePageParam(string ep, int page, int totalPages, string src, bool end)
    {
        this.ep = ep;
        this.page = page;
        this.totalPages = totalPages;
        this.end = end;
        this.src = src;
    }

    public ChangePageParam() { }
}
