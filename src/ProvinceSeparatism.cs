namespace Realpolitiks.Separatism
{
    /// <summary>
    /// Separatism and culture conversion of one province. The separatism value grows each day
    /// while the province's culture is not one of its owner's; its level follows the value.
    /// Calming down pays the level's cost and sets the value back to zero; a conversion costs
    /// money and action points and, after its days, gives the province one of the owner's cultures.
    /// </summary>
    public class ProvinceSeparatism
    {
        public ProvinceSeparatism(PlayerProvince province, SeparatismManager manager)
        {
            CurrentProvince = province;
            Manager = manager;
            ConversionProcess = new SeparatismConversion();
            UpdateLevel();
        }

        public PlayerProvince CurrentProvince { get; set; }

        public SeparatismLevel CurrentSeparatismLevel { get; set; }

        public SeparatismConversion ConversionProcess { get; set; }

        public SeparatismManager Manager { get; private set; }

        /// <summary>Separatism, 0 and up; the levels start at their MinimumValue.</summary>
        public float Value { get; set; }

        /// <summary>Index of the current level in the manager's list.</summary>
        public int LevelIndex { get; private set; }

        private GlobalPlayer Owner { get { return CurrentProvince.Owner; } }

        public bool HaveDifferentCivilization
        {
            get { return !Owner.Country.CivilizationInCountry(CurrentProvince.Prov.CurrentCivilization); }
        }

        /// <summary>
        /// The day's step: a running conversion moves on a day and, when its days are done, gives
        /// the province one of the owner's cultures; separatism grows while the culture is not
        /// acceptable.
        /// </summary>
        public void DailyUpdate()
        {
            if (Owner == null)
            {
                return;
            }
            if (ConversionProcess.ProcessStage == SeparatismConversion.ConversionStage.Implement)
            {
                ConversionProcess.DaysDone++;
                if (ConversionProcess.DaysDone >= Manager.ConversionDays)
                {
                    ConversionProcess.ProcessStage = SeparatismConversion.ConversionStage.Ready;
                    ConversionProcess.DaysDone = 0;
                    Culture culture = Owner.GetRandomAcceptableCulture();
                    if (culture != null)
                    {
                        CurrentProvince.ChangeCulture(culture);
                    }
                }
            }
            if (!Owner.CheckIfCultureIsAcceptable(CurrentProvince))
            {
                Value += Manager.DailyGrowth;
                UpdateLevel();
            }
        }

        /// <summary>
        /// The culture changed: a province of an acceptable culture has no separatism.
        /// </summary>
        public void OnCultureChanged()
        {
            if (Owner != null && Owner.CheckIfCultureIsAcceptable(CurrentProvince))
            {
                Value = 0;
                UpdateLevel();
            }
        }

        /// <summary>
        /// The highest level whose minimum the value reaches.
        /// </summary>
        public void UpdateLevel()
        {
            int index = 0;
            for (int i = 0; i < Manager.Levels.Count; i++)
            {
                if (Value >= Manager.Levels[i].MinimumValue)
                {
                    index = i;
                }
            }
            LevelIndex = index;
            CurrentSeparatismLevel = Manager.Levels[index];
        }

        public int GetMoneyCostTotal()
        {
            return CurrentSeparatismLevel.CalmDownCost;
        }

        /// <summary>
        /// Pays the level's cost and calms the province down to the lowest level; nothing happens
        /// at the lowest level or without the money.
        /// </summary>
        public void CalmDownSeparatismTotal()
        {
            int cost = GetMoneyCostTotal();
            if (CurrentSeparatismLevel.IsFirst || Owner.Economy.Money.ParameterValue < cost)
            {
                return;
            }
            Owner.Economy.Money.ParameterValue -= cost;
            Value = 0;
            UpdateLevel();
            Manager.OnSeparatismChanged();
        }

        public float GetAnxietyModifier()
        {
            return CurrentSeparatismLevel.Anxiety;
        }

        /// <summary>
        /// A running conversion unsettles the province.
        /// </summary>
        public float GetConversionModifier()
        {
            return ConversionProcess.IsReady ? 0 : Manager.ConversionAnxiety;
        }

        public int GetConversionMoneyCost()
        {
            return Manager.ConversionMoneyCost;
        }

        public int GetConversionApCost()
        {
            return Manager.ConversionApCost;
        }

        /// <summary>
        /// Days a conversion takes, or the days left of the running one.
        /// </summary>
        public int GetConversionTime()
        {
            return Manager.ConversionDays - ConversionProcess.DaysDone;
        }

        public float GetConversionProgress()
        {
            return Manager.ConversionDays > 0 ? (float)ConversionProcess.DaysDone / Manager.ConversionDays : 0;
        }

        /// <summary>
        /// A running conversion can always be refused; a new one needs a province of an
        /// unacceptable culture and its costs.
        /// </summary>
        public bool CanChangeCultureConversionProcess()
        {
            if (!ConversionProcess.IsReady)
            {
                return true;
            }
            return !Owner.CheckIfCultureIsAcceptable(CurrentProvince)
                && Owner.Economy.Money.ParameterValue >= GetConversionMoneyCost()
                && Owner.ActionPoints.ParameterValue >= GetConversionApCost();
        }

        public void StartConversionProcess()
        {
            if (!ConversionProcess.IsReady || !CanChangeCultureConversionProcess())
            {
                return;
            }
            Owner.Economy.Money.ParameterValue -= GetConversionMoneyCost();
            Owner.ActionPoints.ParameterValue -= GetConversionApCost();
            ConversionProcess.ProcessStage = SeparatismConversion.ConversionStage.Implement;
            ConversionProcess.DaysDone = 0;
            Manager.OnSeparatismChanged();
        }

        /// <summary>
        /// Stops the running conversion; its costs are not returned.
        /// </summary>
        public void RefuseConversionProcess()
        {
            ConversionProcess.ProcessStage = SeparatismConversion.ConversionStage.Ready;
            ConversionProcess.DaysDone = 0;
            Manager.OnSeparatismChanged();
        }
    }
}
