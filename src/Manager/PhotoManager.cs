/*
 * Holds the photos of the current print order and derives its totals from them. Items collects
 * every PhotoItem, and ConfirmItems filters out the canceled ones. The counts, the develop expense
 * and GetOrderSubtotalDetail all work from that filtered list, pricing each item through its
 * PhotoSpecId. ClearLastOrder ends an order: it can first copy the canceled photos' files into a
 * per-order folder under Reserved, then it empties Items and DevRequestLines so the manager can
 * take the next order. OrderSubtotalDetail is one row of the per-spec summary, or the total row
 * when one is asked for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using jalvivik.client.Model;

namespace jalvivik.client.Manager
{
    /// <summary>
    /// One summary row, merging the items of one photo spec with their summed develop count and
    /// cost. It is also used for the total row, whose spec id is 0.
    /// </summary>
    [Serializable]
    public class OrderSubtotalDetail
    {
        public OrderSubtotalDetail(int photoSpecId, string photoSpecName, int? developCount, decimal subtotal)
        {
            this.PhotoSpecId = photoSpecId;
            this.PhotoSpecName = photoSpecName;
            this.DevelopCount = developCount;
            this.Subtotal = subtotal;
        }
        public int PhotoSpecId { get; set; }

        public string PhotoSpecName { get; set; }

        public int? DevelopCount { get; set; }

        public decimal Subtotal { get; set; }
    }
    public class PhotoManager : IDisposable
    {
        /// <summary>
        /// Starts empty, and the DevRequestLines accessors keep it non-null.
        /// </summary>
        string[] _DevRequestLines = new string[0];

        public PhotoManager()
        {
            Items = new List<PhotoItem>();
        }

        public string ClientOrderName { get; set; }

        public List<PhotoItem> Items { get; set; }

        public int Count
        {
            get
            {
                return Items.Count;
            }
        }

        public void AddItem(PhotoItem item)
        {
            Items.Add(item);
        }

        /// <summary>
        /// Rebuilt on each read. FindAll returns a new list, so adding to or removing from the
        /// result leaves Items unchanged.
        /// </summary>
        public List<PhotoItem> ConfirmItems
        {
            get
            {
                if (Count == 0)
                {
                    return new List<PhotoItem>();
                }
                List<PhotoItem> returnItems = Items.FindAll(item => !item.Canceled);
                return returnItems;
            }
        }

        public int ConfirmCount
        {
            get
            {
                return ConfirmItems.Count;
            }
        }

        /// <summary>
        /// Sums DevelopCount over the non-canceled items. For example, counts of 2 and 3, plus a
        /// third item that is canceled, give 5.
        /// </summary>
        public int TotalDevelopCount
        {
            get
            {
                int devCount = 0;
                ConfirmItems.ForEach(item => devCount += item.DevelopCount);
                return devCount;
            }
        }

        /// <summary>
        /// Each confirmed item adds DevelopPrice times DevelopCount. For example, 3 prints at 1.50
        /// and 2 prints at 2.00 give 8.50.
        /// </summary>
        public decimal DevelopExpend
        {
            get
            {
                decimal developExpend = 0.0M;
                ConfirmItems.ForEach(item => developExpend += item.DevelopPrice * item.DevelopCount);
                return developExpend;
            }
        }

        /// <summary>
        /// Never returns null: assigning null is ignored, and the getter falls back to an empty
        /// array.
        /// </summary>
        public string[] DevRequestLines
        {
            get
            {
                if (_DevRequestLines == null)
                {
                    _DevRequestLines = new string[] { };
                }
                return _DevRequestLines;
            }
            set
            {
                if (value != null)
                {
                    _DevRequestLines = value;
                }
            }
        }

        /// <summary>
        /// Ends the current order. orderId is required only when saveCanceledPhotos is true,
        /// because it names the folder the canceled photos go to. Without it an ArgumentException
        /// is thrown before anything changes.
        /// </summary>
        internal void ClearLastOrder(bool saveCanceledPhotos, Guid? orderId)
        {
            if (saveCanceledPhotos && orderId == null)
            {
                throw new ArgumentException("orderId");
            }
            // Copying happens only when some item is canceled, that is, when Count exceeds
            // ConfirmCount.
            if (saveCanceledPhotos && (Count - ConfirmCount) > 0)
            {
                // 保存不印的照片
                string reservedRootDir = Path.Combine(
                    System.Windows.Forms.Application.StartupPath,
                    "Reserved");
                // Format N writes the Guid as 32 hex digits without hyphens. Each order gets its
                // own folder under the same StartupPath\Reserved root that Program creates at
                // startup.
                string curReservedDir = Path.Combine(reservedRootDir, string.Format("{0:N}", orderId));
                if (!Directory.Exists(curReservedDir))
                {
                    Directory.CreateDirectory(curReservedDir);
                }
                // The predicate returns true for every item, so all items are removed. On the way,
                // it copies the files of the canceled ones only.
                Items.RemoveAll(item =>
                {
                    if (item.Canceled)
                    {
                        // 针对不印的照片，尝试重命名，避免同名文件互相覆盖
                        string safeFileName = GetSafeFileName(curReservedDir, item.FileInfo.Name);
                        // CopyTo does not overwrite here, which is why the name is first made
                        // unique within the folder.
                        item.FileInfo.CopyTo(Path.Combine(curReservedDir, safeFileName));
                    }
                    return true;
                });
            }
            // Items is cleared and the request lines are reset whether or not anything was copied.
            Items.Clear();
            DevRequestLines = new string[] { };
        }

        /// <summary>
        /// If "a.jpg" exists, "a[1].jpg" is tried next, then "a[2].jpg", each built from the
        /// original name.
        /// </summary>
        static string GetSafeFileName(string dir, string fileName)
        {
            string testFile = Path.Combine(dir, fileName);
            // When the name is not yet taken in the folder, it is returned unchanged.
            if (File.Exists(testFile))
            {
                string oriFileName = fileName;
                for (int i = 1; i < int.MaxValue; i++)
                {
                    fileName = string.Format("{0}[{1}]{2}",
                        Path.GetFileNameWithoutExtension(oriFileName),
                        i,
                        Path.GetExtension(oriFileName));
                    testFile = Path.Combine(dir, fileName);
                    if (!File.Exists(testFile))
                    {
                        break;
                    }
                }
            }
            return fileName;
        }

        /// <summary>
        /// Groups the confirmed items by PhotoSpecId into one row per spec, sorts the rows by
        /// subtotal, and can append a total row at the end. For example, two spec-3 items of 2 and
        /// 4 prints at 1.50 merge into one row of 6 prints and 9.00.
        /// </summary>
        public OrderSubtotalDetail[] GetOrderSubtotalDetail(bool withTotal)
        {
            Dictionary<int, OrderSubtotalDetail> details = new Dictionary<int, OrderSubtotalDetail>();

            ConfirmItems.ForEach(item =>
                {
                    OrderSubtotalDetail detail = null;
                    if (!details.ContainsKey(item.PhotoSpecId))
                    {
                        // The first item of a spec supplies the spec's name and starts its count
                        // and subtotal. Later items of that spec only add to them.
                        detail = new OrderSubtotalDetail(item.PhotoSpecId,
                            item.PhotoSpecName,
                            item.DevelopCount,
                            item.DevelopCount * item.DevelopPrice);
                        details.Add(item.PhotoSpecId, detail);
                    }
                    else
                    {
                        detail = details[item.PhotoSpecId];
                        detail.DevelopCount += item.DevelopCount;
                        detail.Subtotal += item.DevelopCount * item.DevelopPrice;
                    }
                });

            OrderSubtotalDetail[] result = new OrderSubtotalDetail[details.Count];
            details.Values.CopyTo(result, 0);
            // Orders the rows by subtotal, largest first. Equal subtotals fall back to develop
            // count, larger first. For example, rows (20.00, 4 prints) and (20.00, 2 prints) keep
            // that order.
            Array.Sort(result, (o1, o2) =>
            {
                int r = decimal.Compare(o2.Subtotal, o1.Subtotal);
                if (r == 0)
                {
                    r = o2.DevelopCount.Value - o1.DevelopCount.Value;
                }
                return r;
            });

            // The total row uses spec id 0 and sums every row's count and subtotal. It is appended
            // last, so the array grows by one.
            if (withTotal)
            {
                OrderSubtotalDetail total = new OrderSubtotalDetail(0, "总计：", 0, 0.0M);
                foreach (OrderSubtotalDetail detail in result)
                {
                    total.DevelopCount += detail.DevelopCount;
                    total.Subtotal += detail.Subtotal;
                }

                OrderSubtotalDetail[] final = new OrderSubtotalDetail[result.Length + 1];
                Array.Copy(result, final, result.Length);
                final[final.Length - 1] = total;
                result = final;
            }
            return result;
        }

        /// <summary>
        /// Only empties the item list; it releases no files or other resources.
        /// </summary>
        public void Dispose()
        {
            if (Items != null)
            {
                Items.Clear();
            }
        }
    }
}
