/*
 * Keeps the in-memory list of upload orders and works out totals from it: the pending amount, item
 * counts, percent progress, running orders and byte totals. Each total is recomputed on every read
 * by walking Orders and reading each OrderContext's own properties, so it reflects item states at
 * the moment of the call. AddNewOrder builds an OrderContext from a PhotoManager's current
 * selection and appends it to Orders. It then raises AddOrder, so handlers already find the new
 * order in the list.
 */
using System;
using System.Collections.Generic;
using jalvivik.client.Model;
using System.Text;

namespace jalvivik.client.Manager
{
    /// <summary>
    /// Carries the newly created OrderContext to AddOrder subscribers; NewOrder is set only in the
    /// constructor.
    /// </summary>
    public class AddOrderEventArgs:EventArgs
    {
        public OrderContext NewOrder
        {
            get;
            private set;
        }

        public AddOrderEventArgs(OrderContext order)
        {
            NewOrder = order;
        }
    }

    /// <summary>
    /// 上传订单管理器
    /// </summary>
    public class OrderManager
    {
        /// <summary>
        /// Backing delegate for AddOrder, invoked directly by AddNewOrder; it is null while no
        /// handler is attached.
        /// </summary>
        private EventHandler<AddOrderEventArgs> addOrder;
        public event EventHandler<AddOrderEventArgs> AddOrder
        {
            add { addOrder += value; }
            remove { addOrder -= value; }
        }

        private List<OrderContext> _Orders = new List<OrderContext>();
        /// <summary>
        /// Returns the list itself, not a copy, so entries added or removed through it change what
        /// every total below sees.
        /// </summary>
        public List<OrderContext> Orders
        {
            get { return _Orders; }
        }

        /// <summary>
        /// Sums TotalAmount of each order whose derived UploadState is not Finished, so waiting,
        /// running and errored orders all count: a running order of 22.5 and a finished one of 10
        /// give 22.5.
        /// </summary>
        public decimal PendOrdersExpend
        {
            get
            {
                decimal expend = 0.0m;
                Orders.ForEach((order) =>
                {
                    if (order.UploadState != UploadState.Finished)
                    {
                        expend += order.TotalAmount;
                    }
                });
                return expend;
            }
        }

        public int TotalOrderItemCount
        {
            get 
            {
                int orderItemCount = 0;
                Orders.ForEach((order) =>
                {
                    orderItemCount += order.OrderItemCount;
                });
                return orderItemCount;
            }
        }

        /// <summary>
        /// Counts every finished item, in finished and unfinished orders alike.
        /// </summary>
        public int UploadedOrderItemCount
        {
            get
            {
                int count = 0;
                Orders.ForEach((order) =>
                {
                    count += order.UploadedOrderItemCount;
                });
                return count;
            }
        }

        /// <summary>
        /// Integer percent of finished items across all orders, truncated: 3 of 8 items gives 300/8
        /// = 37.5, returned as 37. When there are no items it returns 0 instead of dividing by
        /// zero.
        /// </summary>
        public int UploadedOrderItemPercentProgress
        {
            get
            {
                if (TotalOrderItemCount == 0)
                {
                    return 0;
                }
                return (int)(100 * ((double)UploadedOrderItemCount) / TotalOrderItemCount);
            }
        }

        /// <summary>
        /// Error and Finished are derived from items before the stored state is read, so an order
        /// with an errored item is not counted even if it was set to Running.
        /// </summary>
        public int UploadingOrderCount
        {
            get
            {
                int uploadingCount = 0;
                Orders.ForEach((context) =>
                {
                    if (context.UploadState == UploadState.Running)
                        uploadingCount++;
                });
                return uploadingCount;
            }
        }
        /// <summary>
        /// 总共的字节数
        /// </summary>
        public long TotalByteSize
        {
            get
            {
                long byteSize = 0;
                Orders.ForEach((order) =>
                {
                    byteSize += order.TotalPhotoByteSize;
                });
                return byteSize;
            }
        }

        /// <summary>
        /// A finished order adds its whole TotalPhotoByteSize. An unfinished order adds only its
        /// finished items whose local file still exists; finished items whose file is gone add 0.
        /// </summary>
        public long UploadedByteSize
        {
            get 
            {
                long uploadedByteSize = 0L;
                Orders.ForEach((order) =>
                {
                    if (order.UploadState == UploadState.Finished)
                    {
                        uploadedByteSize += order.TotalPhotoByteSize;
                    }
                    else
                    {
                        order.OrderItems.ForEach((item) =>
                        {
                            if (item.UpdateState == UploadState.Finished)
                            {
                                /*防止出现删除照片后导致的异常，因为按理说上传订单时已经修改了订单packageCount截取的方法，照片也不能修改信息了*/
                                uploadedByteSize += (item.PhotoItem.FileInfo.Exists ? item.PhotoItem.FileInfo.Length : 0);
                            }
                        });
                    }
                });
                return uploadedByteSize;
            }
        }

        /// <summary>
        /// Joins the photo manager's DevRequestLines into one memo and ends each line with a
        /// semicolon: ["a", "b;"] becomes "a;b;". TotalDevelopCount is copied after construction,
        /// and the returned Guid is the new order's OrderId.
        /// </summary>
        internal Guid AddNewOrder(PhotoManager photoManager, SendingMode sendingMode, ConsigneeInfo consigneeInfo)
        {
            Guid orderGuid = Guid.NewGuid();
            string[] devRequestLines = photoManager.DevRequestLines;
            StringBuilder sb = new StringBuilder();
            foreach (string devRequestLine in devRequestLines)
            {
                sb.Append(devRequestLine);
                if (!devRequestLine.EndsWith(";"))
                {
                    sb.Append(";");
                }
            }
            string orderName = photoManager.ClientOrderName;
            OrderContext context = new OrderContext(orderGuid,orderName,OrderType.BaseDevelop,photoManager.Items,photoManager.DevelopExpend,sendingMode, consigneeInfo, sb.ToString());
            context.TotalDevelopCount = photoManager.TotalDevelopCount;
            Orders.Add(context);
            if (addOrder != null)
            {
                addOrder(this, new AddOrderEventArgs(context));
            }
            return orderGuid;
        }
    }
}
