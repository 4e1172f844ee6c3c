/*
 * Builds the credits list and runs its auto-scroll and background cross-fade. Before each showing,
 * UiCreditsWindow gathers the credit entries of Credits.Instance followed by those of every
 * available DLC. It creates a member or company view for each entry not built on an earlier
 * showing, refreshes the background textures and starts scrolling. Each UiCreditsMember view fills
 * its header and clones a line template for each name. Every frame Update moves the scrollbar from
 * 1 toward 0 and fades two stacked images against each other, while the ScrollStart and ScrollStop
 * coroutines switch canScroll off and back on after the configured waits, pausing at the start and
 * after the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiCreditsMember : UiBasicView
{
    [SerializeField]
    private Text header;
    [SerializeField]
    private Text lineTemplate;

    private List<Text> membersLines = new List<Text>();

    /// <summary>
    /// Sets the header, then, only when fewer lines exist than names and a line template is
    /// assigned, clones one line for each name starting with the first and keeps them in
    /// membersLines.
    /// </summary>
    public void UpdateMember(Credits.CreditsMemeber memberInfo)
    {
        header.text = memberInfo.FunctionsName;

        if (membersLines.Count < memberInfo.PeoplesNames.Count)
        {
            if(lineTemplate!=null)
            for (int i = 0; i < memberInfo.PeoplesNames.Count; i++)
            {
                    Text line = AddMember();
                    line.text = memberInfo.PeoplesNames[i];
                    membersLines.Add(line);
            }
        }
    }
    
    /// <summary>
    /// Clones the template under this view. The scale is reset to one because reparenting keeps the
    /// world scale. The clone is activated so it shows even if the template object is kept
    /// inactive.
    /// </summary>
    private Text AddMember()
    {
        Text newMember = Instantiate(lineTemplate);
        newMember.transform.SetParent(transform);
        newMember.transform.localScale = Vector3.one;
        newMember.gameObject.SetActive(true);
        return newMember;
    }
}

public class UiCreditsWindow : UiBaseWindow
{
    [SerializeField]
    private GameObject membersRoot;

    [SerializeField]
    private UiCreditsMember membersPrefab;
    [SerializeField]
    private UiCreditsMember companyPrefab;

    [SerializeField]
    private string openWindowSound;
    [SerializeField]
    private string closeWindowSound;

    [SerializeField]
    private Scrollbar scroll;
    [SerializeField]
    private float scrollSpeed = 0.1f;

    [SerializeField]
    private float waitBeforeScroll = 1;
    [SerializeField]
    private float waitAfterScroll = 1;
    [SerializeField]
    private float switchTime = 1;

    [SerializeField]
    private RawImage graphic1;
    [SerializeField]
    private CanvasGroup canvas1;
    [SerializeField]
    private RawImage graphic2;
    [SerializeField]
    private CanvasGroup canvas2;

    [SerializeField]
    private Texture[] imagesList;
    private Texture[] backgroundTexturesToShow;

    private List<UiCreditsMember> members = new List<UiCreditsMember>();
    /// <summary>
    /// Number of entries of the combined credits list already turned into views; entries from this
    /// index on are built on the next showing.
    /// </summary>
    private int builtMembersCount = 0;
    
    /// <summary>
    /// Current scrollbar value, starting at 1 and lowered by ScrollUpdate until it drops below 0.
    /// </summary>
    private float scrollPos = 1;
    private bool canScroll = false;
    /// <summary>
    /// Seconds elapsed in the current fade cycle; increaseStep tells whether canvas1 is fading in
    /// (true) or out.
    /// </summary>
    private float switchPos = 0;
    private bool increaseStep = true;
    private int imageIndex = 0;

    protected override void OnStart()
    {
        // With stretched anchors a zero sizeDelta makes the window exactly fill its parent.
        RectTransform rect = GetComponent<RectTransform>();
        if (rect != null)
            rect.sizeDelta = Vector2.zero;

        backgroundTexturesToShow = GetBackgroundImages();
    }

    void Update()
    {
        ScrollUpdate();
        FadeUpdate();
    }

    private void ScrollUpdate()
    {
        // Scrolling pauses while the left mouse button is held. At scrollSpeed 0.1 the value falls
        // from 1 to 0 in 10 seconds. StartCoroutine runs ScrollStop up to its first yield at once,
        // so canScroll is already false on the next frame and only one stop coroutine starts.
        if (canScroll && mainPanel.gameObject.activeSelf && !Input.GetKey(KeyCode.Mouse0))
        {
            scrollPos -= scrollSpeed * Time.deltaTime;
            if (scrollPos < 0)
            {
                StartCoroutine(ScrollStop());
            }
            else
            {
                scroll.value = scrollPos;
            }
        }
    }

    private IEnumerator ScrollStart()
    {
        scroll.value = 1;
        canScroll = false;
        yield return new WaitForSeconds(waitBeforeScroll);
        canScroll = true;
    }

    private IEnumerator ScrollStop()
    {
        canScroll = false;
        yield return new WaitForSeconds(waitAfterScroll);
        scroll.value = 1;
        scrollPos = 1;
        yield return new WaitForSeconds(waitBeforeScroll);
        canScroll = true;
    }

    /// <summary>
    /// Each cycle fades for one second, whatever switchTime is, then holds for switchTime more
    /// seconds. With switchTime 1, value rises from 0 to 1 over the first second and stays 1 until
    /// switchPos passes 2. The two canvases get complementary alphas, so one fades in as the other
    /// fades out.
    /// </summary>
    private void FadeUpdate()
    {
        switchPos += Time.deltaTime;
        float value = 0;

        if (increaseStep)
        {
            if (switchPos < 1)
                value = switchPos;
            else
                value = 1;
        }
        else
        {
            if (switchPos < 1)
                value = 1- switchPos;
            else
                value = 0;
        }

        // At the end of a cycle the direction flips, and the layer about to fade in, whose alpha
        // is 0 at that moment, gets the next texture. The index steps by two, e.g. with five
        // textures 0, 2, 4, 1, 3. At least one texture is needed for the modulo.
        if (switchPos > switchTime + 1)
        {
            switchPos = 0;
            increaseStep = !increaseStep;
            imageIndex += 2;
            imageIndex = imageIndex % backgroundTexturesToShow.Length;

            if (increaseStep)
            {
                graphic1.texture = backgroundTexturesToShow[imageIndex];
            }
            else
            {
                graphic2.texture = backgroundTexturesToShow[imageIndex];
            }
        }

        canvas1.alpha = value;
        canvas2.alpha = 1 - value;
    }

    /// <summary>
    /// Lists the loading-screen graphics of every available DLC first, then imagesList; without a
    /// DLC manager only imagesList is returned.
    /// </summary>
    public Texture[] GetBackgroundImages()
    {
        List<Texture> values = new List<Texture>();

        if (DLC.DlcManager.instance != null)
        {
            DLC.DlcElements[] dlcs = DLC.DlcManager.instance.GetAvailableDlcElements();
            for(int i =0; i < dlcs.Length; i++)
            {
                for (int j=0; j < dlcs[i].LoadingScreens.Count; j++)
                {
                    values.Add(dlcs[i].LoadingScreens[j].graphic);
                }
            }
        }

        values.AddRange(imagesList);

        return values.ToArray();
    }

    protected override void OnBeforeShowWindow()
    {
        // Without a Credits instance nothing is built and scrolling is not restarted.
        if (Credits.Instance == null)
            return;

        //setup members list
        List<Credits.CreditsMemeber> members = new List<Credits.CreditsMemeber>();
        // Main credits come first and DLC credits after, so entries from DLCs that become
        // available later are appended at the end, which builtMembersCount relies on. This local
        // list shadows the members field, which AddMemeber still fills.
        members.AddRange(Credits.Instance.Members);
        if (DLC.DlcManager.instance != null)
        {
            DLC.DlcElements[] dlcs = DLC.DlcManager.instance.GetAvailableDlcElements();
            for (int i = 0; i < dlcs.Length; i++)
            {
                members.AddRange(dlcs[i].CreditsMembers);
            }
        }
        
        // The UI is built once; later openings skip it unless the member count grows, and growth
        // adds entries only for the members not yet processed.
        if (builtMembersCount < members.Count)
        {
            //add missing objects
            for (int i = builtMembersCount; i < members.Count; i++)
            {
                UiCreditsMember newMember = null;
                // Entries are localized before their texts are copied into the view. An entry of
                // any other type gets no view but still counts as built.
                members[i].Localize();
                if (members[i].MemberType == Credits.CreditsMemeber.Type.Member)
                {
                    newMember = AddMemeber(membersPrefab);
                }
                else if (members[i].MemberType == Credits.CreditsMemeber.Type.Company)
                {
                    newMember = AddMemeber(companyPrefab);
                }

                if (newMember != null)
                    newMember.UpdateMember(members[i]);
            }
            builtMembersCount = members.Count;
        }

        // Recomputed on every showing so the textures of newly available DLCs join the fade.
        backgroundTexturesToShow = GetBackgroundImages();
        StartCoroutine(ScrollStart());
    }

    protected override void ShowWindowSound()
    {
        // Sounds play only when a sound manager is present.
        if (CurrentSoundsManager != null)
            CurrentSoundsManager.PlaySound(openWindowSound);
    }

    protected override void HideWindowSound()
    {
        if (CurrentSoundsManager != null)
            CurrentSoundsManager.PlaySound(closeWindowSound);
    }

    /// <summary>
    /// Creates a view under membersRoot with unit local scale and keeps it in the members field.
    /// </summary>
    private UiCreditsMember AddMemeber(UiCreditsMember prefab)
    {
        UiCreditsMember member = Instantiate(prefab);
        member.transform.SetParent(membersRoot.transform);
        member.transform.localScale = Vector3.one;
        members.Add(member);
        return member;
    }
}
