/// <summary>
/// Holds id, method, code, error and result; the four-argument constructor leaves result null, to
/// be set separately.
/// </summary>
public class Response
{
    public string id;
    public string method;
    public int code;
    public int error;
    public string result;
    public Response() { }
    public Response(string id, string method, int code, int error)
    {
        this.id = id;
        this.method = method;
        this.code = code;
        this.error = error;
    }
}
