/// <summary>
/// Holds id, method and an untyped param; the constructor's mehod argument fills method.
/// </summary>
public class RequestData
{
    public string id;
    public string method;
    public object param;

    public RequestData(string id, string mehod, object param)
    {
        this.id = id;
        this.method = mehod;
        this.param = param;
    }

    public RequestData() { }
}
