/*
 * Turns locally stored data into answers and tree structures for the Blazor UI. It checks
 * registration by reading the stored tenant ID and checks login by whether a current worker is
 * set. It starts a data download that reports back through caller callbacks. It builds
 * BootstrapBlazor tree nodes for categories, brands and suppliers from the lists held in
 * BusinessDataCache.Cache. Each tree has a single root node whose Key is empty and which stands
 * for all items. A filter can treat that empty Key as no filter.
 */
using BootstrapBlazor.Components;

using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data
{
    public class BusinessDataService
    {

        public BusinessDataService()
        {
        }

        /// <summary>
        /// 判断是否已有租户ID,用于判断是否初次使用软件
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsRegister()
        {
            List<Authc> items = await SettingBusiness.Instance.Query<Authc>();
            string tenantId = items?.FirstOrDefault()?.TenantId;
            if (tenantId == null)
                tenantId = "";
            return !tenantId.IsNullOrWhiteSpace();
        }

        public Task<bool> IsLogin()
        {
            // Login state is whatever BusinessConsts.Worker holds at the moment of the call.
            // Nothing is queried.
            return Task.FromResult(BusinessConsts.Worker != null);
        }

        public Task DownloadData(bool downAll,
            Action<int> downloadProgressEvent, Action<bool, string> onDownloadComplateEvent, Action<string> detailEvent)
        {
            // The callbacks are set in the object initializer, so they are in place before
            // StartDownload runs. The returned task is the download itself, so awaiting it waits
            // for the whole download.
            DownloadDataBusiness downloadDataBusiness = new DownloadDataBusiness(downAll)
            {
                DownloadProgressEvent = downloadProgressEvent,
                OnDownloadComplateEvent = onDownloadComplateEvent,
                DetailDownloadMsg = detailEvent
            };
            return downloadDataBusiness.StartDownload();
        }

        #region 商品类别

        /// <summary>
        /// Lazy-loading handler for the tree built by BuilderCategoryNodes. It returns only the
        /// direct children of the expanded node. Each child's HasChildren is set by checking
        /// whether any cached category names it as parent, which lets that child be expanded in
        /// turn.
        /// </summary>
        public static async Task<IEnumerable<TreeViewItem<TreeData>>> OnCategoryExpandNodeAsync(TreeViewItem<TreeData> node)
        {
            await Task.Delay(50);
            TreeData treeValue = node.Value;
            var items = BusinessDataCache.Cache.Catgories.FindAll(t => t.ParentId == node.Value.Key);
            List<TreeViewItem<TreeData>> nodes = new List<TreeViewItem<TreeData>>();
            foreach (var item in items)
            {
                var treeData = new TreeData
                {
                    Key = item.Id,
                    Title = item.Name,
                };
                nodes.Add(new TreeViewItem<TreeData>(treeData) { Text = item.Name, Value = treeData, IsExpand = false, HasChildren = BusinessDataCache.Cache.Catgories.Exists(t => t.ParentId == item.Id) });
            }

            return nodes;
        }
        /// <summary>
        /// 构建类别，展开默认类别，只有一级
        /// </summary>
        /// <param name="defaultCategoryId">默认类别ID</param>
        /// <returns></returns>
        public List<TreeViewItem<TreeData>> BuilderCategoryNodes(string defaultCategoryId = "")
        {
            List<TreeViewItem<TreeData>> results = new List<TreeViewItem<TreeData>>();
            //获取所有第一级类别，默认类别ID或者ParentId为0
            var tops = BusinessDataCache.Cache.Catgories.FindAll(t => t.ParentId == "0" || t.ParentId.IsNullOrWhiteSpace() || t.Id == defaultCategoryId && defaultCategoryId != "");
            TreeData treeData = new TreeData
            {
                Key = "",
                Title = "全部类别",
            };
            var allNode = new TreeViewItem<TreeData>(treeData) { Text = treeData.Title, Value = treeData, IsExpand = true };
            results.Add(allNode);
            foreach (var item in tops)
            {
                treeData = new TreeData
                {
                    Key = item.Id,
                    Title = item.Name,
                };

                // Top-level nodes start collapsed. HasChildren makes the tree show an expander so
                // OnCategoryExpandNodeAsync can load the children on demand.
                var node = new TreeViewItem<TreeData>(treeData) { Text = treeData.Title, Value = treeData, IsExpand = false, HasChildren = BusinessDataCache.Cache.Catgories.Exists(t => t.ParentId == item.Id) };
                allNode.Items.Add(node);
            }
            return results;
        }
        /// <summary>
        /// 构建所有类别，全部展开
        /// </summary>
        /// <returns></returns>
        public List<TreeViewItem<TreeData>> BuilderAllCategoryNodes()
        {
            List<TreeViewItem<TreeData>> results = new List<TreeViewItem<TreeData>>();
            // The whole tree is built from this deep copy of the cached list, not from the shared
            // cache list itself.
            var categorys = BusinessDataCache.Cache.Catgories.DeepCloneByEmit();
            //获取所有第一级类别，ParentId为0或为空
            var tops = categorys.Where(t => t.ParentId == "0" || t.ParentId.IsNullOrWhiteSpace());
            TreeData treeData = new TreeData
            {
                Key = "",
                Title = "全部类别",
            };
            var allNode = new TreeViewItem<TreeData>(treeData) { Text = treeData.Title, Value = treeData, IsExpand = true };
            results.Add(allNode);
            foreach (var item in tops)
            {
                treeData = new TreeData
                {
                    Key = item.Id,
                    Title = item.Name,
                };

                // Every node in this tree starts expanded, so all levels are built up front here
                // rather than loaded on expand.
                var node = new TreeViewItem<TreeData>(treeData) { Text = treeData.Title, Value = treeData, IsExpand = true };
                allNode.Items.Add(node);
                BuilderCategoryNode(item.Id, categorys, node);
            }
            return results;
        }

        /// <summary>
        /// Recursively, depth first, adds every category whose ParentId equals parentId under
        /// parentNode. It then descends into each of them. Leaf categories end the recursion
        /// because they have no children to add.
        /// </summary>
        private void BuilderCategoryNode(string parentId, List<ProductCategory> dataSource, TreeViewItem<TreeData> parentNode)
        {
            var items = dataSource.FindAll(t => t.ParentId == parentId);
            if (!items.IsNullOrEmpty())
            {
                // The Items list is created only when there is at least one child to add.
                if (parentNode.Items == null)
                    parentNode.Items = new List<TreeViewItem<TreeData>>();
                foreach (var item in items)
                {
                    var treeData = new TreeData
                    {
                        Title = item.Name,
                        Key = item.Id,
                    };
                    var node = new TreeViewItem<TreeData>(treeData) { Text = treeData.Title, Value = treeData, IsExpand = true };
                    parentNode.Items.Add(node);
                    BuilderCategoryNode(item.Id, dataSource, node);
                }
            }
        }
        #endregion


        #region 品牌
        /// <summary>
        /// Brands are flat: each one goes directly under the "全部品牌" root with HasChildren false, in
        /// the order of the cached list.
        /// </summary>
        public List<TreeViewItem<TreeData>> BuilderTreeItemBrandNodes()
        {
            List<TreeViewItem<TreeData>> results = new List<TreeViewItem<TreeData>>();
            var datas = BusinessDataCache.Cache.Brands;
            TreeData treeData = new TreeData
            {
                Key = "",
                Title = "全部品牌",
            };
            var allNode = new TreeViewItem<TreeData>(treeData) { Text = treeData.Title, Value = treeData, IsExpand = true };
            results.Add(allNode);
            foreach (var item in datas)
            {
                treeData = new TreeData
                {
                    Key = item.Id,
                    Title = item.Name,
                };

                var node = new TreeViewItem<TreeData>(treeData) { Text = treeData.Title, Value = treeData, IsExpand = false, HasChildren = false };
                allNode.Items.Add(node);
            }
            return results;
        }
        #endregion

        #region 供应商
        /// <summary>
        /// Suppliers are flat in the same way: each one goes directly under the "全部供应商" root with
        /// HasChildren false, in cache order.
        /// </summary>
        public List<TreeViewItem<TreeData>> BuilderTreeItemSupplierNodes()
        {
            List<TreeViewItem<TreeData>> results = new List<TreeViewItem<TreeData>>();
            var datas = BusinessDataCache.Cache.Suppliers;
            TreeData treeData = new TreeData
            {
                Key = "",
                Title = "全部供应商",
            };
            var allNode = new TreeViewItem<TreeData>(treeData) { Text = treeData.Title, Value = treeData, IsExpand = true };
            results.Add(allNode);
            foreach (var item in datas)
            {
                treeData = new TreeData
                {
                    Key = item.Id,
                    Title = item.Name,
                };

                var node = new TreeViewItem<TreeData>(treeData) { Text = treeData.Title, Value = treeData, IsExpand = false, HasChildren = false };
                allNode.Items.Add(node);
            }
            return results;
        }
        #endregion
    }

    /// <summary>
    /// Value object carried by each tree node. The builders here fill only Key and Title. Key is
    /// the entity Id, or empty for the "all" root.
    /// </summary>
    public class TreeData
    {
        public string Key { get; set; }
        public string Title { get; set; }
        public IEnumerable<TreeData> Children { get; set; }
    }
}
