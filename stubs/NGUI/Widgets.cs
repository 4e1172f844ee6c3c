// Stand-in for NGUI (the older UI family, global namespace): the widgets (UIWidget, UILabel, UISprite,
// UITexture) and UIWidgetContainer. They hold their state; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField] protected int mDepth = 0;

    public int depth { get { return mDepth; } set { mDepth = value; } }
}

public class UILabel : UIWidget
{
    [SerializeField] protected string mText = "";

    public string text { get { return mText; } set { mText = value ?? ""; } }

    [SerializeField] protected Font mTrueTypeFont;

    public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; } }
}

public class UISprite : UIWidget { }

public class UITexture : UIWidget
{
    [SerializeField] protected Texture mTexture;

    public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public abstract class UIWidgetContainer : MonoBehaviour { }
