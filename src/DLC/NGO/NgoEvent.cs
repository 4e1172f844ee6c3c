/*
 * Implements a world event tied to NGO organizations. CheckEvent can first require the
 * organization named by organizationId to be in the IGNORED state, then folds the event's
 * conditions left to right against the global player. CalculateTargets either uses the base player
 * targeting or, when UseOnlyOrganizationTargets is set, rebuilds SelectedTargets from each
 * organization in NgoManager whose TargetPlayerConditions fold to true. GetCopy clones the
 * inherited values and adds the NGO-specific fields.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DLC.NGO
{
    [System.Serializable]
    public class NgoEvent : WorldEvent
    {
        public bool isCorrectlySet;

        [SerializeField]
        private bool useOnlyOrganizationTargets = false;
        public string organizationId;
        /// <summary>
        /// When true, CheckEvent returns false unless an organization with organizationId exists
        /// and is in the IGNORED state; this gate runs before any condition is evaluated.
        /// </summary>
        public bool onlyForIgnoredOrganization;

        public bool IsOptionsSectionVisibleInEditor { get; set; }

        public bool IsAppearConditionsSectionVisibleInEditor { get; set; }

        public bool IsTargetSectionVisibleInEditor { get; set; }

        /// <summary>
        /// Selects the targeting mode in CalculateTargets, and IsTargetingOrganizations reports
        /// this same flag to callers.
        /// </summary>
        public bool UseOnlyOrganizationTargets { 
            get { 
                return useOnlyOrganizationTargets; 
            } 
            set { 
                useOnlyOrganizationTargets = value; 
            } 
        }

        public override WorldEvent GetCopy()
        {
            NgoEvent newEvent = new NgoEvent();
            this.CopyValuesTo(newEvent);
            // CopyValuesTo fills the inherited state, and the NGO-specific fields are set
            // afterwards so the clone keeps its organization gate and targeting mode.
            newEvent.onlyForIgnoredOrganization = onlyForIgnoredOrganization;
            newEvent.organizationId = organizationId;
            newEvent.UseOnlyOrganizationTargets = this.UseOnlyOrganizationTargets;
            return newEvent;
        }

        public override bool CheckEvent(GlobalPlayer player = null)
        {
            // The argument is overwritten, so conditions always test GlobalManager.Instance.Player
            // whatever the caller passed.
            player = GlobalManager.Instance.Player;

            // With an empty condition list the loop never runs and the event counts as valid.
            bool isValid = true;      

            if (onlyForIgnoredOrganization)
            {
                Organization organ = NgoManager.Instance.GetOrganization(organizationId);
                if (organ == null || organ.OrganizationState != Organization.EOrganizationState.IGNORED)
                {
                    return false;
                }
            }

            // Conditions fold strictly left to right with no AND-over-OR precedence, and every
            // condition is evaluated. Example: true (AND), false (OR), true gives true, then true
            // && false = false, then false || true = true.
            for (int i = 0; i < this.conditions.Count; i++)
            {
                bool conditionState = this.conditions[i].CheckCondition(player);
                if (i == 0)
                {
                    isValid = conditionState;
                }
                else
                {
                    // The conjunction stored on the previous condition decides how this condition
                    // joins the running result.
                    if (this.conditions[i - 1].ConditionConjunction == PropertyCondition.Conjunction.AND)
                    {
                        isValid = isValid && conditionState;
                    }
                    else
                    {
                        isValid = isValid || conditionState;
                    }
                }
            }

            return isValid;
        }

        public override bool GetIsNgoEvent()
        {
            return true;
        }

        public override bool IsTargetingOrganizations()
        {
            return this.UseOnlyOrganizationTargets;
        }

        public override void CalculateTargets(GlobalPlayer eventReceiverPlayer)
        {
            try
            {
                if (!this.UseOnlyOrganizationTargets)
                {
                    base.CalculateTargets(eventReceiverPlayer);
                }
                else
                {
                    this.CalculateOrganizationTargets();
                }
            }
            catch (System.NullReferenceException)
            {
                // Logs which event failed, then rethrows so the caller still receives the
                // exception.
                Debug.LogErrorFormat("NullReferenceException in event: {0} while calculating targets!", id);
                throw;
            }
        }

        private void CalculateOrganizationTargets()
        {
            // The existing list is cleared and reused rather than replaced, so anyone holding a
            // reference to it sees the new targets.
            if (this.SelectedTargets == null)
            {
                this.SelectedTargets = new System.Collections.Generic.List<EffectTarget>();
            }
            else
            {
                this.SelectedTargets.Clear();
            }

            List<Organization> organizations = NgoManager.Instance.Organizations;

            for (int i = 0; i < organizations.Count; i++)
            {
                // Each organization that passes its conditions becomes a separate EffectTarget.
                if (this.HandleOrganization(organizations[i]))
                {
                    EffectTarget newTarget = new EffectTarget(organizations[i]);
                    this.SelectedTargets.Add(newTarget);
                }
            }

            // The random pick runs only after the full list is built, so it chooses among all
            // matching organizations.
            if (this.RandomizeOneTarget)
            {
                this.SetRandomTarget();
            }
        }

        private bool HandleOrganization(Organization organization)
        {
            // With no TargetPlayerConditions the result stays true and every organization becomes
            // a target.
            bool isValid = true;

            PropertyCondition lastCondition = null;

            for (int i = 0; i < this.TargetPlayerConditions.Count; i++)
            {
                bool conditionState = this.TargetPlayerConditions[i].CheckCondition(organization);
                if (lastCondition == null)
                {
                    isValid = conditionState;
                }
                else
                {
                    // As in CheckEvent, the previous condition's conjunction joins it to the
                    // current one, giving a left-to-right fold.
                    if (lastCondition.ConditionConjunction == PropertyCondition.Conjunction.AND)
                    {
                        isValid = isValid && conditionState;
                    }
                    else
                    {
                        isValid = isValid || conditionState;
                    }
                }
                lastCondition = this.TargetPlayerConditions[i];
            }

            return isValid;
        }
    }
}
