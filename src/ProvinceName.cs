/*
 * Drives a province's labels on the map: its name, an additional name, and a country name with
 * flag when the province is a capital. It also manages a vertical stack of icon slots plus one
 * clickable icon. ShowIcon fills the slots in order through the visibleIcon counter. HideIconAll
 * hides every slot and the clickable icon and resets the counter, so the next ShowIcon starts
 * again at the top slot.
 */
using UnityEngine;

public class ProvinceName : MonoBehaviour {

    public TextMesh provinceName;
    public TextMesh additionalName;
    public TextMesh countryName;

    public MeshRenderer flagMat;
    public MeshRenderer[] icons;
    public TextMesh[] iconsText;
    public ClickableCollider clickableIcon;
    public float iconsXDeffPos;
    public float iconsYDeffPos;
    public float iconsYDistance;
    [HideInInspector]
    public ProvinceOnMap mapProvince;

    /// <summary>
    /// Index of the next free icon slot, which is also the number of icons shown since the last
    /// HideIconAll.
    /// </summary>
    int visibleIcon = 0;

    public void MakeCapital(string name, Texture2D flag)
    {
        countryName.gameObject.SetActive(true);
        countryName.text = name;
        flagMat.material.mainTexture = flag;
    }

    public void RemoveCapital()
    {
        countryName.gameObject.SetActive(false);
        countryName.text = string.Empty;
        flagMat.material.mainTexture = null;
    }

    public void ShowCapital(bool visible)
    {
        // An empty country name marks a non-capital, so this can only make the label visible for
        // provinces set up through MakeCapital.
        if( countryName.text != string.Empty)
            countryName.gameObject.SetActive(visible);
    }

    public void ShowIcon(Texture texture, string text)
    {
        // Icons beyond the number of slots are silently dropped.
        if (visibleIcon >= icons.Length)
            return;

        icons[visibleIcon].gameObject.SetActive(true);
        icons[visibleIcon].material.mainTexture = texture;
        iconsText[visibleIcon].text = text;
        // Slots stack downward. With iconsYDeffPos 1 and iconsYDistance 0.5, slot 0 sits at y 1,
        // slot 1 at y 0.5 and slot 2 at y 0.
        icons[visibleIcon].transform.localPosition = new Vector3(iconsXDeffPos, iconsYDeffPos - iconsYDistance * visibleIcon,0);

        visibleIcon++;
    }

    public void HideIconAll()
    {
        for (int i = 0; i < icons.Length; i++)
        {
            // Only the icon objects are deactivated; their textures and texts stay until a slot is
            // reused.
            icons[i].gameObject.SetActive(false);
        }
        visibleIcon = 0;

        clickableIcon.gameObject.SetActive(false);
    }

    public void ShowClickableIcon(Texture texture)
    {
        clickableIcon.gameObject.SetActive(true);
        MeshRenderer placeHolder = clickableIcon.GetComponent<MeshRenderer>();
        placeHolder.material.mainTexture = texture;
    }

    public void SetName(string name)
    {
        provinceName.text = name;
    }

    public void SetAdditionalName(string name)
    {
        additionalName.text = name;
    }
}
