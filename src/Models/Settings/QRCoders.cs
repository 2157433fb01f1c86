/*
 * View model for the list page: the properties of every QR coder component.
 */
using System.Collections.Generic;
using MultiPlug.Base;
using MultiPlug.Ext.QRCoder.Models.QRCoder;

namespace MultiPlug.Ext.QRCoder.Models.Settings
{
    public class QRCoders : MultiPlugBase
    {
        public List<QRCoder.Properties> QRCoderComponents { get; set; }

    }
}
