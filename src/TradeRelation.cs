/*
 * Holds one trade link to a partner country: four share parts whose clamped sum is the total
 * share, plus an embargo flag and a max share. The share parts are plain values set by callers,
 * and SaveState and LoadState write and read the six share and embargo fields in a fixed order.
 * The partner id and reference are not part of that data.
 */
using UnityEngine;

public class TradeRelation : iSaver
{
    #region Fields
    int partnerId;
    GlobalPlayer partner;

    float tradeShare;
    float tradeShareBlock;
    float tradeShareDistance;
    bool inEmbargo;

    float tradeShareAdd;
    float tradeShareMax;
    #endregion

    #region Properties
    public int PartnerId
    {
        get
        {
            return partnerId;
        }

        set
        {
            partnerId = value;
        }
    }

    public GlobalPlayer Partner
    {
        get
        {
            return partner;
        }

        set
        {
            partner = value;
        }
    }

    /// <summary>
    /// this value is assigned by player country.
    /// </summary>
    public float TradeShare
    {
        get
        {
            return tradeShare;
        }

        set
        {            
            tradeShare = value;
        }
    }

    /// <summary>
    /// this value is assigned by country which blocks trade relation.
    /// </summary>
    public float TradeShareBlock
    {
        get
        {
            return tradeShareBlock;
        }

        set
        {
            tradeShareBlock = value;
        }
    }

    public float TradeShareDistance
    {
        get
        {
            return tradeShareDistance;
        }

        set
        {
            tradeShareDistance = value;
        }
    }

    public bool InEmbargo
    {
        get
        {
            return inEmbargo;
        }

        set
        {
            inEmbargo = value;
        }
    }

    /// <summary>
    /// An ugly patch for all other issues - can be set up to 1 - 100% so it will be TOTAL trade share.
    /// </summary>
    public float TradeShareAdd
    {
        get
        {
            return tradeShareAdd;
        }

        set
        {
            tradeShareAdd = value;
        }
    }

    public float TradeShareMax
    {
        get
        {
            return tradeShareMax;
        }

        set
        {
            // Clamped to 0–1 on set; LoadState writes the field directly and so skips this clamp.
            tradeShareMax = Mathf.Clamp01(value);
        }
    }


    public float TradeShareTotal
    {
        get
        {
            // The sum of the four parts, clamped to 0–1; for example, 0.5 + 0.3 + 0.2 + 0.1 gives
            // 1.
            return Mathf.Clamp01(tradeShare + tradeShareBlock + tradeShareDistance  + tradeShareAdd);
        }
        set
        {
            //ignore this.
        }
    }
    #endregion


    #region Public Methods

    public void SetClosestDistance(GlobalPlayer owner)
    {
        float closest = float.MaxValue;
        ProvinceOnMap best = null;
        // Returns early if the partner has no capital province, reporting it with the partner's
        // name.
        if(NullCheck.IsNull(partner.CapialProvince,string.Format("Capital province for {0} does not belong to the country",partner.Country.interialName)))
            return;
        
        // Finds the owner province nearest to the partner's capital and keeps that distance.
        for (int i = 0; i < owner.ProvincesOnMap.Count; i++)
        {
            float dis = Vector3.Distance(partner.CapialProvince.Pos, owner.ProvincesOnMap[i].Pos);

            if (dis < closest)
            {
                best = owner.ProvincesOnMap[i];
                closest = dis;
            }
        }

        if (best != null)
        {
            // Lowers the kept distance whenever a partner province lies closer to that owner
            // province.
            for (int i = 0; i < partner.ProvincesOnMap.Count; i++)
            {
                float dis = Vector3.Distance(best.Pos, partner.ProvincesOnMap[i].Pos);

                if (dis < closest)
                {
                    closest = dis;
                }
            }
        }
    }
    #endregion

    #region iSaver
    public void StartNew()
    {
        
    }

    #region File Serializer
    #region Save - Save Logic
    public void SaveState(System.IO.BinaryWriter bw)
    {
        //serialize all values

        bw.Write(tradeShare);
        // The order here is tradeShare, block, distance, embargo, max, add: four floats, a bool,
        // then two more floats.
        bw.Write(tradeShareBlock);
        bw.Write(tradeShareDistance);
        bw.Write(inEmbargo);
        bw.Write(tradeShareMax);
        bw.Write(tradeShareAdd);
    }

    public void LoadState(System.IO.BinaryReader br)
    {
        //load it again, exactly the same order, like they were written on the disk.

        tradeShare = br.ReadSingle();
        tradeShareBlock = br.ReadSingle();
        tradeShareDistance = br.ReadSingle();
        inEmbargo = br.ReadBoolean();
        tradeShareMax = br.ReadSingle();
        tradeShareAdd = br.ReadSingle();
    }
    #endregion
    #endregion
    #endregion
}
