/// <summary>
/// Registers itself as the MarReceive singleton's listener in Start, forwards query URLs to it, and
/// leaves onResourceResult empty.
/// </summary>
public class ExamplequeryGameDate : QueryGameDataListener
{
    void Start(){
        MarReceive.GetInstance().initQueryGameDataListener(this);
    }
    public void queryGameDate(string Url)
    {
        MarReceive.GetInstance().queryGameData(Url);
    }
    public override void onResourceResult(string msg)
    {

    }
}
