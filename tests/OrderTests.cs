/*
 * Checks OrderContext, OrderManager and PhotoManager without any UI: how order rows are built from
 * photos, how upload progress is counted, and how canceled photos are kept when an order is
 * cleared. Each photo is a 10-byte file of zeros in a per-instance temporary folder, because these
 * paths never read the file as an image.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using jalvivik.client.Manager;
using jalvivik.client.Model;
using Xunit;

namespace jalvivik.client.Tests
{
    [Collection("ClientService")]
    public class OrderTests
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "cporder-" + Guid.NewGuid().ToString("N"));

        PhotoItem NewPhoto(PhotoManager manager, string fileName)
        {
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, fileName);
            File.WriteAllBytes(path, new byte[10]);
            // FileInfo is set directly; the count of 1 makes the photo printed and priced.
            PhotoItem item = new PhotoItem(manager) { DisplayName = fileName, FileInfo = new FileInfo(path), DevelopCount = 1 };
            manager.AddItem(item);
            return item;
        }

        OrderContext NewOrder(PhotoManager manager, string memo)
        {
            // Builds the order from all of the manager's items and its DevelopExpend, with a fresh
            // sending-mode id and an empty consignee.
            return new OrderContext(Guid.NewGuid(), "order", OrderType.BaseDevelop, manager.Items, manager.DevelopExpend,
                new SendingMode { SendingModeId = Guid.NewGuid() }, new ConsigneeInfo(), memo);
        }

        [Fact]
        public void Long_file_name_carries_its_own_sequence_and_long_memo_keeps_255()
        {
            PhotoManager manager = new PhotoManager();
            // The name is 60 + 4 = 64 characters long.
            NewPhoto(manager, new string('n', 60) + ".jpg");
            OrderContext order = NewOrder(manager, new string('m', 300));

            DataRow item = order.OrderInfoSet.Tables["OrderItem"].Rows[0];
            Assert.Equal(1, Convert.ToInt32(item["Sequence"]));
            // FileName is cut to 50 characters and ends with "[1].jpg", which is 7 characters,
            // leaving 43 characters of the original name.
            Assert.EndsWith("[1].jpg", Convert.ToString(item["FileName"]));
            Assert.Equal(50, Convert.ToString(item["FileName"]).Length);
            // A 300-character memo is stored as its first 255.
            Assert.Equal(255, Convert.ToString(order.OrderInfoSet.Tables["Order"].Rows[0]["ReqMemo"]).Length);
        }

        [Fact]
        public void Uploaded_item_count_includes_finished_items_of_a_running_order()
        {
            PhotoManager manager = new PhotoManager();
            NewPhoto(manager, "a.jpg");
            NewPhoto(manager, "b.jpg");
            OrderManager orderManager = new OrderManager();
            OrderContext order = NewOrder(manager, null);
            orderManager.Orders.Add(order);
            // Only Finished items count as uploaded, so 1 of 2 gives 50%.
            order.OrderItems[0].UpdateState = UploadState.Finished;
            order.OrderItems[1].UpdateState = UploadState.Running;

            Assert.Equal(1, orderManager.UploadedOrderItemCount);
            Assert.Equal(50, orderManager.UploadedOrderItemPercentProgress);
        }

        [Fact]
        public void Canceled_photo_is_kept_under_the_next_free_name()
        {
            PhotoManager manager = new PhotoManager();
            NewPhoto(manager, "a.jpg").Canceled = true;
            NewPhoto(manager, "b.jpg");
            Guid orderId = Guid.NewGuid();
            // Canceled photos are kept under StartupPath\Reserved\{order id}.
            string reserved = Path.Combine(Path.Combine(Application.StartupPath, "Reserved"), orderId.ToString("N"));
            Directory.CreateDirectory(reserved);
            // Because a.jpg and a[1].jpg already exist, the canceled a.jpg must take the next free
            // name, a[2].jpg.
            File.WriteAllText(Path.Combine(reserved, "a.jpg"), "");
            File.WriteAllText(Path.Combine(reserved, "a[1].jpg"), "");

            manager.ClearLastOrder(true, orderId);

            Assert.True(File.Exists(Path.Combine(reserved, "a[2].jpg")));
            // Three files in all, so the printed b.jpg is not kept here; clearing also empties the
            // manager.
            Assert.Equal(3, Directory.GetFiles(reserved).Length);
            Assert.Equal(0, manager.Count);
            // Removes the folder, which sits outside the per-instance temp folder.
            Directory.Delete(reserved, true);
        }
    }
}
