/*
 * Shows a text balloon built from the SquareBaloon prefab. The setters return the view so calls
 * can be chained, and text given by SetText reaches the label at once and again on Start. Hide and
 * OnFinished destroy the balloon's object instead of hiding it.
 */
using UnityEngine;

public class GreatBattleInfoBaloonView : BaseObject
{
    /*************************
     * private variables
     */
    [SerializeField]
    private UILabel _textLabel;
    /// <summary>
    /// Empty until SetText is called, so a balloon with no text shows an empty label.
    /// </summary>
    private string _text = string.Empty;

    /************************
     * function define
     */
    public static GreatBattleInfoBaloonView Create()
    {
        GameObject obj = GameObject.Instantiate(
                GreatBattle.ResourceManager.GetInstance().GetPrefabFromResouces(
                GreatBattle.ResourceManager.Prefab.SquareBaloon)) as GameObject;
        GreatBattleInfoBaloonView view = obj.GetComponent<GreatBattleInfoBaloonView>();
        return view;
    }
    
    /*************************
     * unity life cycle
     */
    void Start()
    {
        // Pushes any text set before the first frame onto the label.
        this.OnTextUpdated();
    }
    
    public GreatBattleInfoBaloonView SetParent(GameObject parent)
    {
        this.gameObject.transform.parent = parent.transform;
        // Places the balloon at the parent's origin.
        this.gameObject.transform.localPosition = Vector3.zero;
        return this;
    }

    public GreatBattleInfoBaloonView SetText(string text)
    {
        this._text = text;
        this.OnTextUpdated();
        return this;
    }

    public GreatBattleInfoBaloonView Show()
    {
        this.gameObject.SetActive( true );
        return this;
    }
    
    public GreatBattleInfoBaloonView ShowInstantly()
    {
        this.Show();
        Animation animation = this.gameObject.GetComponent<Animation>();
        // Shows the balloon and then queues the clip that makes it appear at once.
        animation.PlayQueued("gbt_square_baloon_show_instantly");
        return this;
    }
    
    public void Hide()
    {
        // Destroys the object, so the view cannot be shown again after this call.
        GameObject.Destroy(this.gameObject);
    }

    public void OnFinished()
    {
        // Destroys the balloon the same way Hide does.
        GameObject.Destroy(this.gameObject);
    }
    
    private void OnTextUpdated()
    {
        this._textLabel.text = this._text;
    }
}
