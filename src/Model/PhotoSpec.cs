/*
 * Serializable pairing of a print-spec id with its display name.
 */
using System;

namespace jalvivik.client.Model
{
    /// <summary>
    /// 洗印规格
    /// </summary>
    [Serializable]
    public class PhotoSpec
    {
        public int PhotoSpecId { get; set; }

        public string DisplayName { get; set; }
    }
}
