/*
 * Singleton holding the loaded project tree, the background-music node, the current and previously
 * selected pages, and fixed export limits. OnClear drops all these references and clears
 * DataObserver.Listener.
 */
using UnityEngine.UI;
using Random = UnityEngine.Random;

// 数据管理类（单例）
public class DataManage
{
    public readonly string VersionString = "0.9.0";     //版本号定义
    /// <summary>
    /// BackMusicManager uses this as the end page of any music whose EndPageNum is -1 or less.
    /// </summary>
    public readonly int PageMaxValue = 20;                  //绘本最大存储页数定义（导出时的限制）
    private readonly int PageMaxImagePixel = 10005000;      //图片的像素个数限制（导出时的限制）
    private readonly int PageAudioMaxLenght = 30;           //单个页音频文件的最大长度（导出时的限制）
    private readonly int BackMusicMaxLenght = 600;          //背景音乐文件的最大长度（导出时的限制）
    
    private static DataManage _instance = null;
    public static DataManage Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DataManage();
            }
            return _instance;
        }
    }
    public DataManage() { }

    public Node Project = null; // 项目节点
    public Node BackMusics = null;      //BackMusic节点
    /// <summary>
    /// Project must be set and must have a child; otherwise this throws.
    /// </summary>
    public Node Episode { get { return Project.Children[0]; } }

    private PageNode preSelectPageNode = null;
    public PageNode PreSelectPageNode { get { return preSelectPageNode; } set { preSelectPageNode = value; } }

    private PageNode _curretn_page;
    public PageNode CurrentPage
    {
        get
        {
            if (_curretn_page == null)
            {
                // With no pages this returns null without caching it, so a later read picks up the
                // first page once one exists.
                if(Project.Children[0].Children.Count == 0)
                {
                    return null;
                }
                _curretn_page = Project.Children[0].Children[0] as PageNode;
            }
            return _curretn_page;
        }
        set
        {
            // The raw field is recorded, so the first assignment stores null as the previous page
            // unless the getter has already cached its fallback.
            preSelectPageNode = _curretn_page;
            _curretn_page = value;
        }
    }
    #region 方法
    /// <summary>
    /// 清除数据
    /// </summary>
    public void OnClear()
    {
        preSelectPageNode = null;
        _curretn_page = null;
        Project = null;
        if(BackMusics != null)
        {
            BackMusics.Delete();
            BackMusics = null;
        }
        DataObserver.Listener.Clear();
    }
    #endregion
}
