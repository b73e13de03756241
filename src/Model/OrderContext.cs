/*
 * Represents one upload order. It holds an OrderItem for each photo that is not canceled, works
 * out the order's upload state and progress from those items, and mirrors the order into a DataSet
 * built from a schema that GlobalsHelper supplies. The full constructor copies its inputs, picks a
 * storage host and then calls PopulateOrderInfoSet, which fills the Order, OrderItem, OrderFund
 * and SendingOrder tables, sets TotalAmount and adds request parameters to each item.
 * UpdateOrderItemByteSize and GetOrderItemByteSize write and read an item row's Size column.
 * SaveOrderItems copies the item files out to a folder, and ClearUploadedPhotoItems deletes the
 * folders that hold them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using jalvivik.client.Utils;

namespace jalvivik.client.Model
{
    public class OrderContext
    {
        private ConsigneeInfo consigneeInfo;
        private SendingMode sendingMode;
        private string ReqMemo;
        private OrderType orderType;
        private DataSet orderInfoSet;
        private StorageHost curStorageHost;
        private UploadState _UploadState;

        /// <summary>
        /// Creates the empty item list and an empty DataSet; the full constructor runs this first,
        /// and PopulateOrderInfoSet later replaces the DataSet with a copy of the schema.
        /// </summary>
        public OrderContext()
        {
            items = new List<OrderItem>();
            this.orderInfoSet = new DataSet();
        }

        private List<OrderItem> items = new List<OrderItem>();
        public List<OrderItem> OrderItems
        {
            get { return items; }
        }

        public DataSet OrderInfoSet
        {
            get { return orderInfoSet; }
        }

        public int OrderItemCount
        {
            get { return OrderItems.Count; }
        }

        /// <summary>
        /// The getter derives the state from the items and writes it back to the field. Any item in
        /// Error makes the order Error; failing that, all items Finished makes it Finished;
        /// otherwise the last stored value is returned. An order with no items reads as Finished,
        /// because TrueForAll is true on an empty list. The written-back value stays in the field,
        /// so a stored Error is still returned after the item changes, until every item finishes or
        /// the setter runs.
        /// </summary>
        public UploadState UploadState
        {
            get 
            {
                bool error = OrderItems.Exists((item)=>item.UpdateState == UploadState.Error);
                if (error)
                {
                    _UploadState = UploadState.Error;
                }
                else
                {
                    bool allFinished = OrderItems.TrueForAll((item) => item.UpdateState == UploadState.Finished);
                    if (allFinished)
                    {
                        _UploadState = UploadState.Finished;
                    }
                }

                return _UploadState; }
            set 
            {
                _UploadState = value;
            }
        }

        public decimal TotalAmount
        {
            get;
            private set;
        }

        public Guid OrderId
        {
            get;
            private set;
        }

        public string OrderName
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the storage host chosen in the full constructor; the parameterless constructor
        /// does not set curStorageHost.
        /// </summary>
        public string UploadUrl
        {
            get { return curStorageHost.UploadUrl; }
        }

        private decimal developExpend = 0.0m;

        public int TotalDevelopCount
        {
            get;
            set;
        }

        /// <summary>
        /// Forwards to the private constructor, whose parameter order puts reqMemo before
        /// developExpend.
        /// </summary>
        public OrderContext(Guid orderId, string orderName, OrderType orderType, List<PhotoItem> items, decimal developExpend, SendingMode sendingMode, ConsigneeInfo consigneeInfo, string reqMemo)
            : this(orderId, orderName, orderType, items, reqMemo, developExpend, sendingMode, consigneeInfo)
        {
        }

        /// <summary>
        /// Photos marked Canceled get no OrderItem and so no row in the DataSet. The memo, sending
        /// mode, consignee and storage host must all be set before PopulateOrderInfoSet, because it
        /// writes them into the rows.
        /// </summary>
        private OrderContext(Guid orderId, string orderName, OrderType orderType, List<PhotoItem> items, string reqMemo, decimal developExpend,SendingMode sendingMode,ConsigneeInfo consigneeInfo):this()
        {
            this.OrderId = orderId;
            this.OrderName = orderName;
            this.orderType = orderType;
            items.ForEach((photoItem) => 
            {
                if (!photoItem.Canceled)
                    this.items.Add(new OrderItem(this, photoItem));
            });
            // A null memo becomes empty, and a memo over 255 characters is cut to its first 255.
            string safeMemo = string.IsNullOrEmpty(reqMemo) ? string.Empty : reqMemo;
            safeMemo = safeMemo.Length > 255 ? safeMemo.Substring(0, 255) : safeMemo;
            this.ReqMemo = safeMemo;
            this.developExpend = developExpend;
            this.sendingMode = sendingMode;
            this.consigneeInfo = consigneeInfo;

            this.UploadState = UploadState.WaitStart;
            this.curStorageHost = GlobalsHelper.GetSuitableStorageHost();
            this.PopulateOrderInfoSet();
        }

        /// <summary>
        /// Sets the item row's Size to the current length of the file at its LocalPath, but only
        /// when exactly one row matches the id; the table is locked while the row is filtered and
        /// written.
        /// </summary>
        public void UpdateOrderItemByteSize(Guid orderItemId)
        {
            DataTable table = orderInfoSet.Tables[OrderInfo.OrderItem.ToString()];
            DataView dv = null;
            lock (table)
            {
                string filter = string.Format("OrderItemId='{0}'", orderItemId);
                dv = new DataView(table, filter, string.Empty, DataViewRowState.CurrentRows);
                if (dv.Count == 1)
                {
                    long fileLen = new FileInfo(Convert.ToString(dv[0]["LocalPath"])).Length;
                    dv[0]["Size"] = fileLen;

                }
            }
        }

        /// <summary>
        /// Returns the stored Size of the matching row, or 0 when no row or more than one row
        /// matches; the value stays 0 until UpdateOrderItemByteSize has run for that item.
        /// </summary>
        public long GetOrderItemByteSize(Guid orderItemId)
        {
            long result = 0L;
            DataTable table = orderInfoSet.Tables[OrderInfo.OrderItem.ToString()];
            DataRow[] rows = table.Select(string.Format("OrderItemId='{0}'", orderItemId));
            if (rows.Length == 1)
            {
                result = Convert.ToInt64(rows[0]["Size"]);
            }
            return result;
        }

        /// <summary>
        /// Replaces orderInfoSet with a fresh schema and adds one Order row, one OrderItem row per
        /// item, one OrderFund row and one SendingOrder row, all with the same OrderId. The time is
        /// read once, so CrtTime and every item's udate come from the same moment.
        /// </summary>
        protected void PopulateOrderInfoSet()
        {
            orderInfoSet = GlobalsHelper.GetOrderInfoSetSchema();
            DateTime curNow = DateTime.Now;
            DataRow row = null;
            DataTable orderTable = orderInfoSet.Tables[OrderInfo.Order.ToString()];
            row = orderTable.NewRow();
            row["OrderId"] = OrderId;
            row["CustomerId"] = GlobalsHelper.Customer.CustomerId;
            row["Code"] = string.Empty;
            row["OrderType"] = (int)orderType;
            row["Name"] = OrderName;
            row["State"] = 0;
            row["GotState"] = 0;
            row["SendingModeId"] = sendingMode.SendingModeId;
            row["ReqMemo"] = ReqMemo;
            row["CrtTime"] = curNow;

            orderTable.Rows.Add(row);

            DataTable orderItemTable = orderInfoSet.Tables[OrderInfo.OrderItem.ToString()];
            // Sequence numbers start at 1 and follow list order, and each one is also written back
            // to the item's PhotoItem. The seq++ inside the file-name call advances it only after
            // Sequence and FileName have both used the current value.
            int seq = 1;
            this.items.ForEach((item) =>
            {
                string sid = "s-" + item.OrderItemId.ToString("N");
                string udate = curNow.ToString("yyMMdd");
                item.RequestParameters.Add("oid", OrderId.ToString("N"));
                item.RequestParameters.Add("cid", GlobalsHelper.Customer.CustomerId.ToString("N"));
                item.RequestParameters.Add("sid", sid);
                item.RequestParameters.Add("sign", GlobalsHelper.Sign);
                item.RequestParameters.Add("udate", udate);
                item.RequestParameters.Add("NeatUpload_PostBackID", item.OrderItemId.ToString("N"));

                row = orderItemTable.NewRow();

                row["OrderItemId"] = item.OrderItemId;
                row["OrderId"] = OrderId;
                item.PhotoItem.Sequence = seq;
                row["Sequence"] = seq;
                row["FileName"] = OrderContext.GetSafeFileName(seq++,item.PhotoItem.DisplayName,50);
                // Starts at 0; UpdateOrderItemByteSize later writes the real file length.
                row["Size"] = 0;
                row["CurDevelopPrice"] = item.PhotoItem.DevelopPrice;
                row["DevelopCount"] = item.PhotoItem.DevelopCount;
                row["UDate"] = udate;
                row["SID"] = sid;
                row["PhotoSpecId"] = item.PhotoItem.PhotoSpecId;
                row["PhotoSpecName"] = item.PhotoItem.PhotoSpecName;
                row["StorageHostId"] = curStorageHost.StorageHostId;
                row["Memo"] = string.Empty;
                row["LocalPath"] = item.FilePath;

                orderItemTable.Rows.Add(row);

            });
            /*写入订单资金*/
            DataTable orderFundTable = orderInfoSet.Tables[OrderInfo.OrderFund.ToString()];
            row = orderFundTable.NewRow();
            row["OrderFundId"] = Guid.NewGuid();
            row["OrderId"] = OrderId;
            row["OrderBaseAmount"] = 0.0m;
            row["BaseAmountType"] = (int)orderType;
            row["DevelopAmount"] = developExpend;
            row["SendingAmount"] = sendingMode.Payment;
            row["DiscountAmount"] = 0.0m;
            // TotalAmount is the develop expend plus the sending mode's payment, with the discount
            // fixed at 0: 12.5 + 10 gives 22.5. OrderManager.PendOrdersExpend sums this figure.
            this.TotalAmount = developExpend + sendingMode.Payment;
            row["TotalAmount"] = TotalAmount;
            row["State"] = 0;
            row["Memo"] = string.Empty;
            orderFundTable.Rows.Add(row);
            /*写入邮寄情况*/
            DataTable sendingOrderTable = orderInfoSet.Tables[OrderInfo.SendingOrder.ToString()];
            row = sendingOrderTable.NewRow();
            row["SendingOrderId"] = Guid.NewGuid();
            row["OrderId"] = OrderId;
            row["Consignee"] = consigneeInfo.Consignee;
            row["Address"] = consigneeInfo.Address;
            row["Phone"] = consigneeInfo.Phone;
            sendingOrderTable.Rows.Add(row);
        }

        /// <summary>
        /// 获取服务器端保存的文件名，如果文件名太长，保存为seq的形式。
        /// </summary>
        /// <param name="oriFileName"></param>
        /// <param name="maxLen"></param>
        /// <returns></returns>
        private static string GetSafeFileName(int seq,string oriFileName,int maxLen)
        {
            // Names no longer than maxLen are kept as they are. Longer ones keep the start of the
            // base name and end in "[seq]" plus the extension, cut so the whole name is exactly
            // maxLen: a 60-character name ending ".jpg" with seq 3 and maxLen 50 becomes the first
            // 43 base-name characters followed by "[3].jpg".
            string result = oriFileName;
            if (oriFileName.Length > maxLen)
            {
                string name = Path.GetFileNameWithoutExtension(oriFileName);
                string ext = Path.GetExtension(oriFileName);
                string append = string.Format("[{0}]{1}", seq, ext);
                result = name.Substring(0, maxLen - append.Length) + append;
            }
            return result;
        }

        /// <summary>
        /// Copies each item's local file into a subfolder of orderDir named
        /// "{PhotoSpecName}--{DevelopCount}", under the name "[Sequence]FileName". File.Copy does
        /// not overwrite, so an existing target, like any other copy failure, is skipped silently.
        /// A non-empty memo is appended to order.txt, so each further call adds the memo again.
        /// </summary>
        public void SaveOrderItems(string orderDir)
        {
            DataTable orderItemTable = orderInfoSet.Tables[OrderInfo.OrderItem.ToString()];
            foreach (DataRow row in orderItemTable.Rows)
            {
                string subDir = string.Format("{0}--{1}", row["PhotoSpecName"], row["DevelopCount"]);
                subDir = Path.Combine(orderDir, subDir);
                if (!Directory.Exists(subDir))
                {
                    Directory.CreateDirectory(subDir);
                }
                string destName = string.Format("[{0}]{1}", row["Sequence"], row["FileName"]);
                destName = Path.Combine(subDir, destName);
                try
                {
                    File.Copy(Convert.ToString(row["LocalPath"]), destName);
                }
                catch { }
            }
            if (!string.IsNullOrEmpty(ReqMemo))
            {
                string orderInfoPath = Path.Combine(orderDir, "order.txt");
                File.AppendAllText(orderInfoPath, ReqMemo, Encoding.UTF8);
            }
        }

        /// <summary>
        /// 删除已上传照片所在的目录。
        /// 文件可能正被其他进程占用而无法删除，此时忽略该异常，因为照片已经传完了。
        /// </summary>
        public void ClearUploadedPhotoItems()
        {
            // Collects each distinct folder that holds an item file, so a folder shared by many
            // items is deleted once, recursively, along with everything else in it.
            List<string> dirs = new List<string>();
            OrderItems.ForEach((item) => 
            {
                string dir = Path.GetDirectoryName(item.FilePath);
                if (!dirs.Contains(dir))
                {
                    dirs.Add(dir);
                }
            });
            dirs.ForEach((dir) => 
            {
                try
                {
                    Directory.Delete(dir, true);
                }
                catch { }
            });
        }

        /// <summary>
        /// Percent of TotalPhotoByteSize covered by finished items whose local file still exists,
        /// truncated: 2 MB finished of 8 MB gives 25. A finished item whose file is gone adds
        /// nothing here, though the total may still count its source file. A total of zero returns
        /// 0.
        /// </summary>
        public int UploadedPercentProgress
        {
            get 
            {
                /*目的是为了保证进度条从0开始*/
                int percent = 0;
                long finishedLen = 0;
                OrderItems.ForEach((item) => 
                {
                    if (item.UpdateState == UploadState.Finished)
                    {
                        /*出现删除了之后也上传成功了的照片*/
                        finishedLen += item.PhotoItem.FileInfo.Exists ? item.PhotoItem.FileInfo.Length : 0;
                    }
                });
                if (this.TotalPhotoByteSize > 0)
                {
                    percent = (int)(100 * ((double)finishedLen) / this.TotalPhotoByteSize);
                }
                return percent;
            }
        }

        public int UploadedOrderItemCount
        {
            get
            {
                int count = 0; 
                OrderItems.ForEach((item) =>
                {
                    if (item.UpdateState == UploadState.Finished)
                    {
                        count++;
                    }
                });
                return count;
            }
        }

        /// <summary>
        /// Adds each item's FileInfo length, using SourceFileInfo's length instead when the
        /// FileInfo file does not exist; SourceFileInfo is read without its own existence check.
        /// </summary>
        public long TotalPhotoByteSize
        {
            get
            {
                long size = 0;
                OrderItems.ForEach((item) =>
                {
                    /*由于某种奇怪的原因，导致照片的源文件和fileinfo的文件不同步，因此都需要检查一下*/
                    size += (item.PhotoItem.FileInfo.Exists ? item.PhotoItem.FileInfo.Length : item.PhotoItem.SourceFileInfo.Length);
                });
                return size;
            }
        }

        /// <summary>
        /// Shows sizes above 1 MB in MB and the rest in KB, with one decimal: 1,572,864 bytes gives
        /// "1.5MB", 512,000 bytes (about 0.49 MB) gives "500.0KB", and exactly 1 MB gives
        /// "1024.0KB".
        /// </summary>
        public string TotalPhotoSizeString
        {
            get
            {
                string result = string.Empty;
                double mb = ((this.TotalPhotoByteSize * 1.0) / 1024 / 1024);
                if (mb > 1)
                {
                    result = string.Format("{0:###0.0}MB", mb);
                }
                else
                {
                    result = string.Format("{0:###0.0}KB", mb * 1024);
                }
                return result;
            }
        }
    }
}
