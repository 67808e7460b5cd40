/*
 * Extends BaseDto with public fields, not properties, carrying device and Touch ID tokens plus a
 * de-enrollment flag.
 */
using EvroRa.DTO;

namespace EvroRa
{
    public class TouchID : BaseDto
    {
        public string touchIdToken;
        public string deviceToken;
        public string deviceType;
        public string tokenToDeEnroll;
        public bool shouldDeEnroll;
    }
}
