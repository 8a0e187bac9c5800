/*
 * Raises TagDataOnChange with one tag's key, operation name, value, quality and timestamp packed
 * into a CustomeEvetnArgs.
 */
using IxraDex.DeviceDriver;
using System;

namespace DeviceDriver_BasicData
{
    public class TagData
    {
        public event DelegateClassHandle TagDataOnChange;
        public void InvokeTagData(Object tagKey, Object opName, Object tagValue, Object tagQuality, string timeStamp)
        {
            // A null event means no handler is subscribed, and invoking it then would throw.
            if (TagDataOnChange != null)
            {
                CustomeEvetnArgs cus_e = new CustomeEvetnArgs
                {
                    TagKey = tagKey,
                    OpName = opName,
                    TagValue = tagValue,
                    TagQuality = tagQuality,
                    TimeStamp = timeStamp
                };
                TagDataOnChange(this, cus_e);
            }
        }
    }    
}
