/*
 * Stores USBDevice objects in CollectionBase's untyped list and returns them by zero-based index.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MIREVEX.SoundExaminerModule.Communication
{
    public class USBDevices : CollectionBase
    {
        public int Add(USBDevice dev)
        {
            // Returns the new item's index, which equals the count before adding.
            return List.Add(dev);
        }

        public USBDevice this[int Index]
        {
            get
            {
                return (USBDevice)List[Index];
            }
        }
    }
}
