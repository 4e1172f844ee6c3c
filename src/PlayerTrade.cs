/*
 * Tracks one player's trade relation with each other player and reduces them to a single trade
 * efficiency value. SetupStartRelation fills the partner dictionary, either fresh from the global
 * player list or from relations queued in TradesRelationToSetup, matched by PartnerId. It then
 * calls UpdateTradeRelation, which recomputes every share: a GDP-based ceiling, a block bonus, an
 * import/export share and a distance share. Embargo and manual efficiency changes arrive as
 * FloatPropertyWithTarget assignments, routed by country id to the owner's ExportEffiency.
 * CalculateModificators copies the shares of the camera-selected partner into the static
 * modifiers, which OnAfterModifiersCreated must have bound first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class PlayerTrade : FloatParameter
{
    public enum TradeModificators { Basic, Block, Distance, Embargo}
    /// <summary>
    /// Keyed by partner player; SetupStartRelation never adds the owner itself, so owner lookups go
    /// through the guarded getters below.
    /// </summary>
    Dictionary<GlobalPlayer, TradeRelation> internationlTrades = new Dictionary<GlobalPlayer, TradeRelation>();
    /// <summary>
    /// Relations whose Partner is not yet resolved; SetupStartRelation resolves them by PartnerId,
    /// moves them into the dictionary and empties the list.
    /// </summary>
    List<TradeRelation> tradesRelationToSetup = new List<TradeRelation>();
    ParameterModifier BasicModifier { get; set; }
    ParameterModifier BlockModifier { get; set; }
    ParameterModifier DistanceModifier { get; set; }
    ParameterModifier EmbargoModifier { get; set; }

    /// <summary>
    /// Reading always returns FloatPropertyWithTarget.EmptyInstance. On assignment, a positive
    /// Value imposes an embargo on the target country, a negative one lifts it and zero does
    /// nothing; an id that maps to no player is ignored.
    /// </summary>
    public FloatPropertyWithTarget TradeEmbargoPlayer 
    {
        private get
        {
            return FloatPropertyWithTarget.EmptyInstance;
        }

        set
        {
            GlobalPlayer target = GlobalManager.Instance.Countries.GetPlayerFromCountryId(value.TargetId);
            if (target != null)
            {
                if(value.Value > 0)
                {
                    Owner.Economy.ExportEffiency.TradeEmbargo(target, true);
                }
                else if(value.Value < 0)
                {
                    Owner.Economy.ExportEffiency.TradeEmbargo(target, false);
                }
            }
        }
    }

    //tymczasowa funkcja dla prostego effectu mo¿liwoœci manipulauj¹cej wydajnoœci¹ handlow¹
    public FloatPropertyWithTarget ChangeTradeEfficiency
    {
        private get
        {
            return FloatPropertyWithTarget.EmptyInstance;
        }

        // A null value or an unknown target is ignored; otherwise Value is passed on as a fraction
        // of the target's TradeShareMax, as AddTradeRelationToPlayer applies it.
        set
        {
            if(value != null)
            {
                GlobalPlayer target = GlobalManager.Instance.Countries.GetPlayerFromCountryId(value.TargetId);
                if(target != null)
                {
                    Owner.Economy.ExportEffiency.AddTradeRelationToPlayer(target, value.Value);
                }
            }
        }
    }

    public Dictionary<GlobalPlayer, TradeRelation> InternationlTrades
    {
        get
        {
            return internationlTrades;
        }
    }

    public List<TradeRelation> TradesRelationToSetup
    {
        get
        {
            return tradesRelationToSetup;
        }
    }

    public PlayerTrade() : base()
    {

    }
    public PlayerTrade(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType, owner)
    {

    }

    public PlayerTrade(SerializationInfo info, StreamingContext context)
    {

    }

    public override void LoadValues(GlobalPlayerDefinition playerSource)
    {
        base.LoadValues(playerSource);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
    }

    public override void CalculateValue()
    {
        UpdateTradeRelation();
    }

    public override Type ModifierTypes { get { return typeof(TradeModificators); } }
    /// <summary>
    /// Shows the relation toward the camera-selected player in the modifiers. Nothing changes when
    /// there is no owner or no selection, or when the owner selects itself, because GetTradeReltion
    /// then returns null. The embargo modifier is set as a 1 or 0 flag.
    /// </summary>
    public override void CalculateModificators()
    {
        GlobalPlayer currentSelectedPlayerCam = GlobalManager.Instance.camSelector.SelectedPlayer;
        if (Owner == null || currentSelectedPlayerCam == null)
        {
            return;
        }

        TradeRelation playerRelation = GetTradeReltion(currentSelectedPlayerCam);
        if (playerRelation != null)
        {
            SetModifierValue(playerRelation.TradeShare, BasicModifier);
            SetModifierValue(playerRelation.TradeShareBlock, BlockModifier);
            SetModifierValue(playerRelation.TradeShareDistance, DistanceModifier);
            if(playerRelation.InEmbargo)
            {
                SetModifierValue(1, EmbargoModifier);
            }
            else
            {
                SetModifierValue(0, EmbargoModifier);
            }
        }
    }

    /// <summary>
    /// Formats the total and maximum share as whole percentages; e.g. 0.123 and 0.25 give "12% /
    /// 25%". gp must already be a key, or the indexer throws KeyNotFoundException.
    /// </summary>
    public string GetEffiencyToPlayerStr(GlobalPlayer gp)
    {
        string effText = "";

        TradeRelation playerRelation = internationlTrades[gp];
        effText += (playerRelation.TradeShareTotal * 100).ToString("F0");
        effText += "% / ";
        effText += (playerRelation.TradeShareMax * 100).ToString("F0");
        effText += "%";
        return effText;
    }
    
    /// <summary>
    /// Raises the extra share by a fraction of the partner's ceiling and accumulates across calls:
    /// with TradeShareMax 0.25, val 0.2 adds 0.05. UpdateTradeRelation does not reset
    /// TradeShareAdd.
    /// </summary>
    public void AddTradeRelationToPlayer(GlobalPlayer gp, float val)
    {
        TradeRelation playerRelation = internationlTrades[gp];
        playerRelation.TradeShareAdd += playerRelation.TradeShareMax * val;
    }

    public void TradeEmbargo(GlobalPlayer gp, bool inpostion)
    {
        TradeRelation playerRelation = internationlTrades[gp];
        playerRelation.InEmbargo = inpostion;
    }


    public bool HaveTradeEmbargo(GlobalPlayer gp)
    {
        if (gp == null || gp == Owner)
        {
            return false;
        }
        return internationlTrades[gp].InEmbargo; 
    }


    public TradeRelation GetTradeReltion(GlobalPlayer gp)
    {
        if (gp == null || gp == Owner)
        {
            return null;
        }
        return internationlTrades[gp];
    }

    /// <summary>
    /// Dictionary.Add throws if a partner is already a key, so this must run while the dictionary
    /// holds none of them. It ends with UpdateTradeRelation, so the shares are filled in right
    /// after setup.
    /// </summary>
    public void SetupStartRelation()
    {
        if (tradesRelationToSetup.Count == 0)
        {
            for (int i = 0; i < GlobalManager.Instance.Countries.Gplayers.Count; ++i)
            {
                if (GlobalManager.Instance.Countries.Gplayers[i] != Owner)
                {
                    TradeRelation tr = new TradeRelation();
                    tr.Partner = GlobalManager.Instance.Countries.Gplayers[i];
                    tr.PartnerId = GlobalManager.Instance.Countries.Gplayers[i].ID;
                    tr.SetClosestDistance(Owner);
                    internationlTrades.Add(GlobalManager.Instance.Countries.Gplayers[i], tr);
                }
            }
        }
        else
        {
            for (int i = 0; i < tradesRelationToSetup.Count; ++i)
            {
                // Resolves the partner object from the saved PartnerId before it is used as the
                // dictionary key.
                GlobalPlayer gp = GlobalManager.Instance.Countries.GetPlayerFromId(tradesRelationToSetup[i].PartnerId);
                tradesRelationToSetup[i].Partner = gp;
                internationlTrades.Add(gp, tradesRelationToSetup[i]);
            }
            tradesRelationToSetup.Clear();
        }
        UpdateTradeRelation();
    }

    /// <summary>
    /// Calling this again for a partner that already has a relation leaves that relation unchanged.
    /// </summary>
    public void AddNewPlayerToRelations(GlobalPlayer newPlayer)
    {
        TradeRelation tr = null;
        internationlTrades.TryGetValue(newPlayer, out tr);
        if (tr == null)
        {
            tr = new TradeRelation();
            tr.Partner = newPlayer;
            tr.PartnerId = newPlayer.ID;
            tr.SetClosestDistance(Owner);

            internationlTrades.Add(newPlayer, tr);
        }
    }

    /// <summary>
    /// Recomputes every partner's shares from scratch except TradeShareAdd and InEmbargo, then
    /// stores the clamped sum as ParameterValue.
    /// </summary>
    public void UpdateTradeRelation()
    {
        int avaibleGDP = 0;
        for (int i = 0; i < GlobalManager.Instance.Countries.Gplayers.Count; ++i)
        {
            if (GlobalManager.Instance.Countries.Gplayers[i] != Owner)
            {
                avaibleGDP += GlobalManager.Instance.Countries.Gplayers[i].Economy.GDP.ParameterValue;
            }
        }

        //max percentage
        foreach (KeyValuePair<GlobalPlayer, TradeRelation> tr in internationlTrades)
        {
            // The ceiling is the partner's fraction of the other players' combined GDP; e.g.
            // partners with 300 and 100 get 0.75 and 0.25. The float cast keeps the division from
            // truncating to 0.
            tr.Value.TradeShareMax = (float)tr.Value.Partner.Economy.GDP.ParameterValue / avaibleGDP;
            tr.Value.TradeShare = 0;
            tr.Value.TradeShareBlock = 0;
            tr.Value.TradeShareDistance = 0;
        }

        if (Owner.MemberOfBlock != null)
        {
            for (int i = 0; i < Owner.MemberOfBlock.PlayersInBlock.Count; ++i)
            {
                if (Owner.MemberOfBlock.PlayersInBlock[i] != Owner)
                {
                    // Every other block member must already be a key. Embargoed members get no
                    // block share.
                    TradeRelation gpe = internationlTrades[Owner.MemberOfBlock.PlayersInBlock[i]];
                    gpe.TradeShareBlock = gpe.InEmbargo ? 0 : gpe.TradeShareMax * GlobalManager.Instance.economy.tradeInBlockBonus;
                }
            }
        }



        foreach (KeyValuePair<GlobalPlayer, TradeRelation> tr in internationlTrades)
        {
            //Export bonus if not in war and not under embargo
            if (GlobalManager.Instance.war.CountriesIsInWar(Owner, tr.Value.Partner) == null && !tr.Value.InEmbargo)
            {
                tr.Value.TradeShare = tr.Value.TradeShareMax * GlobalManager.Instance.economy.tradeImportExportModifier;

                // The distance share needs both capitals; otherwise it stays 0. Up to
                // tradeDistanceMin it is 0, between the two limits it grows linearly, and beyond
                // tradeDistanceMax it is full.
                if (Owner.CapialProvince != null && tr.Value.Partner.CapialProvince != null)
                {
                    float distance = Vector3.Distance(Owner.CapialProvince.Pos, tr.Value.Partner.CapialProvince.Pos);
                    if (distance > GlobalManager.Instance.economy.tradeDistanceMin)
                    {
                        if (distance > GlobalManager.Instance.economy.tradeDistanceMax)
                        {
                            // Beyond tradeDistanceMax the modifier is scaled by TradeShareMax, as
                            // it is at the top of the linear range below.
                            tr.Value.TradeShareDistance = tr.Value.TradeShareMax * GlobalManager.Instance.economy.tradeDistanceModyfier;
                        }
                        else
                        {
                            // Fraction of the way from min to max; e.g. limits 100 and 300 at
                            // distance 200 give 0.5, and with TradeShareMax 0.25 and
                            // tradeDistanceModyfier 0.4 the share is 0.05.
                            float modyfier = (distance - GlobalManager.Instance.economy.tradeDistanceMin) /
                                (GlobalManager.Instance.economy.tradeDistanceMax - GlobalManager.Instance.economy.tradeDistanceMin);

                            tr.Value.TradeShareDistance = modyfier * tr.Value.TradeShareMax * GlobalManager.Instance.economy.tradeDistanceModyfier;
                        }
                    }
                }
            }
        }
        // The trade efficiency is the sum of the partners' shares.
        ParameterValue = GetTradeEffiency();
    }

    /// <summary>
    /// Mathf.Clamp01 keeps the summed totals within [0, 1]; e.g. shares adding up to 1.3 count as
    /// 1.
    /// </summary>
    float GetTradeEffiency()
    {
        float trades = 0;
        foreach (KeyValuePair<GlobalPlayer, TradeRelation> tr in internationlTrades)
        {
            trades += tr.Value.TradeShareTotal;
        }
        return Mathf.Clamp01(trades);
    }

    /// <summary>
    /// Binds the modifiers by enum position, so the TradeModificators order must match the
    /// StaticModificator slots; until this runs the four properties are null.
    /// </summary>
    protected override void OnAfterModifiersCreated()
    {
        BasicModifier = StaticModificator[(int)TradeModificators.Basic];
        BlockModifier = StaticModificator[(int)TradeModificators.Block];
        DistanceModifier = StaticModificator[(int)TradeModificators.Distance];
        EmbargoModifier = StaticModificator[(int)TradeModificators.Embargo];
    }

}
