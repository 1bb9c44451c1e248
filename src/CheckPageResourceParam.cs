/// <summary>
/// Data holder for ep, page, totalPages and src; the parameterless constructor leaves the strings
/// null and the counts zero.
/// </summary>
public class CheckPageResourceParam
{
    public string ep;
    public int page;
    public int totalPages;
    public string src;

    public CheckPageResourceParam(string ep, int page, int totalPages, string src)
    {
        this.ep = ep;
        this.page = page;
        this.totalPages = totalPages;
        this.src = src;
    }

    public CheckPageResourceParam() { }
}
