using System.Collections.Generic;
using Realpolitiks.Separatism;
using UnityEngine;

/// <summary>
/// Window listing the human's provinces and their separatism, one UiSeparatismProvinceView each;
/// it also offers the release of provinces (the liberation window).
/// </summary>
public class UiSeparatismWindow : UiBaseWindow
{
    [SerializeField]
    private UiSeparatismProvinceView provinceViewPrefab;
    [SerializeField]
    private Transform provincesRoot;

    private readonly List<UiSeparatismProvinceView> provinceViews = new List<UiSeparatismProvinceView>();

    public List<UiSeparatismProvinceView> ProvinceViews { get { return provinceViews; } }

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.SeparatismWindow = this;
    }

    /// <summary>
    /// One view per province the human owns now.
    /// </summary>
    protected override void OnBeforeShowWindow()
    {
        for (int i = 0; i < provinceViews.Count; i++)
        {
            Destroy(provinceViews[i].gameObject);
        }
        provinceViews.Clear();

        SeparatismManager separatism = GlobalManager.Instance.Separatism;
        if (separatism == null)
        {
            return;
        }
        List<PlayerProvince> provinces = GlobalManager.Instance.Player.Provinces;
        for (int i = 0; i < provinces.Count; i++)
        {
            UiSeparatismProvinceView view = Instantiate(provinceViewPrefab, provincesRoot);
            view.SetProvince(separatism.GetSeparatism(provinces[i]));
            provinceViews.Add(view);
        }
    }

    protected override void OnGuiUpdate()
    {
        for (int i = 0; i < provinceViews.Count; i++)
        {
            provinceViews[i].UpdateProvince();
        }
    }

    /// <summary>
    /// The window's release button: the liberation window takes over.
    /// </summary>
    public void ShowLiberationWindow()
    {
        HideWindow();
        UnityUiRoot.Instance.ProvinceLiberation.ShowLiberationWindow();
    }
}
