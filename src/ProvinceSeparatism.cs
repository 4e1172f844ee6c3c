using System;

namespace Realpolitiks.Separatism
{
    /// <summary>
    /// Separatism and culture conversion of one province.
    /// </summary>
    public class ProvinceSeparatism
    {
        public PlayerProvince CurrentProvince { get; set; }

        public SeparatismLevel CurrentSeparatismLevel { get; set; }

        public SeparatismConversion ConversionProcess { get; set; }

        public bool HaveDifferentCivilization
        {
            get { throw new NotImplementedException(); }
        }

        public int GetMoneyCostTotal()
        {
            throw new NotImplementedException();
        }

        public void CalmDownSeparatismTotal()
        {
            throw new NotImplementedException();
        }

        public float GetAnxietyModifier()
        {
            throw new NotImplementedException();
        }

        public float GetConversionModifier()
        {
            throw new NotImplementedException();
        }

        public int GetConversionMoneyCost()
        {
            throw new NotImplementedException();
        }

        public int GetConversionApCost()
        {
            throw new NotImplementedException();
        }

        public int GetConversionTime()
        {
            throw new NotImplementedException();
        }

        public float GetConversionProgress()
        {
            throw new NotImplementedException();
        }

        public bool CanChangeCultureConversionProcess()
        {
            throw new NotImplementedException();
        }

        public void StartConversionProcess()
        {
            throw new NotImplementedException();
        }

        public void RefuseConversionProcess()
        {
            throw new NotImplementedException();
        }
    }
}
