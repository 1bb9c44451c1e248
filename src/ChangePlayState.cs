/// <summary>
/// Holds PlayState and ep; the constructor takes the state first.
/// </summary>
public class ChangePlayState
{
    public string ep;
    public string PlayState;

    public ChangePlayState(string state, string ep)
    {
        this.PlayState = state;
        this.ep = ep;
    }
}
