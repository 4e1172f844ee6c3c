using System;
using UnityEngine;

namespace Realpolitiks.Separatism
{
    /// <summary>
    /// Scenario manager of province separatism and culture conversion.
    /// </summary>
    public class SeparatismManager : MonoBehaviour
    {
        [SerializeField]
        private string startConversionPopupKey;
        [SerializeField]
        private string startConversionDifferentCulturePopupKey;
        [SerializeField]
        private string refuseConversionPopupKey;

        public string StartConversionPopupKey { get { return startConversionPopupKey; } }
        public string StartConversionDifferentCulturePopupKey { get { return startConversionDifferentCulturePopupKey; } }
        public string RefuseConversionPopupKey { get { return refuseConversionPopupKey; } }

        public void InitManager(bool isLoad)
        {
            throw new NotImplementedException();
        }

        public void ReleaseManager()
        {
            throw new NotImplementedException();
        }

        public void OnCountryCultureChanged()
        {
            throw new NotImplementedException();
        }
    }
}
