#if UNITY_IOS
using UnityEngine.iOS;
#endif

namespace PaperPlaneTools
{
    public class RateBoxSettings
    {
        public bool UseIOSReview { get; set; }

        public RateBoxSettings()
        {
            this.UseIOSReview = false;
        }
    }
}
