/*
 * Lists the CSV log files in the app's "logs" data folder in a virtual-scrolling table, newest
 * first, with a view and a delete button on each row. OnInitializedAsync scans the folder and
 * builds FileData rows. It gives each row Delete and Read delegates that call back into DeleteFile
 * and ReadFile on this page. BuildRenderTree writes the render tree by hand. Its OpenColumn helper
 * leaves each column open so that a Template can be attached before the caller closes it.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.Storage;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using System.Linq.Expressions;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings
{
    /// <summary>
    /// 日志文件
    /// </summary>
    [Route("/setting-systemlog")]
    public class SystemLogs : BasePage
    {
        /// <summary>
        /// Blazor CSS-isolation scope attribute, added without a value to this page's own div
        /// elements so that the page's scoped styles match them.
        /// </summary>
        private const string ScopeAttribute = "b-g3z5t5hd4c";

        /// <summary>
        /// Starts empty, so the first render shows an empty table. OnInitializedAsync replaces the
        /// whole list, and DeleteFile removes rows from it in place.
        /// </summary>
        List<FileData> fileDatas = new List<FileData>();

        /// <summary>
        /// Sequence numbers are fixed literals because render-tree diffing matches frames by them.
        /// Each OpenColumn call uses five numbers: the first column takes 25 to 29, so its
        /// following markup is 30 and the next column starts at 31. New frames need numbers that
        /// are not already used.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Layout>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenComponent<GoBackNav>(2);
                header.AddAttribute(3, "Url", "setting-index");
                header.AddAttribute(4, "Title", "日志文件");
                header.CloseComponent();
            }));
            builder.AddAttribute(5, "Main", (RenderFragment)(main =>
            {
                main.OpenElement(6, "div");
                main.AddAttribute(7, "class", "m-main");
                main.AddAttribute(8, ScopeAttribute);
                main.OpenElement(9, "div");
                main.AddAttribute(10, "class", "table-wrap");
                main.AddAttribute(11, ScopeAttribute);
                main.OpenComponent<Table<FileData>>(12);
                main.AddAttribute(13, "IsStriped", true);
                main.AddAttribute(14, "IsBordered", true);
                main.AddAttribute(15, "ShowEditButton", false);
                main.AddAttribute(16, "ScrollMode", ScrollMode.Virtual);
                main.AddAttribute(17, "RowHeight", 30f);
                main.AddAttribute(18, "PageItems", 20);
                main.AddAttribute(19, "IsMultipleSelect", false);
                // Passes whichever list instance fileDatas holds at render time, so a render after
                // the list is replaced picks up the new one.
                main.AddAttribute(20, "Items", (IEnumerable<FileData>)fileDatas);
                main.AddAttribute(21, "ShowToolbar", false);
                main.AddAttribute(22, "ShowExtendButtons", false);
                main.AddAttribute(23, "ShowLoading", true);
                // The table calls this with a FileData context only to read Field and
                // FieldExpression, from which it builds each column's header and binding.
                main.AddAttribute(24, "TableColumns", (RenderFragment<FileData>)(context => columns =>
                {
                    OpenColumn(columns, 25, "文件名", context.Name, v => context.Name = v, () => context.Name);
                    columns.CloseComponent();
                    columns.AddMarkupContent(30, "\r\n                        ");

                    OpenColumn(columns, 31, "路径", context.Path, v => context.Path = v, () => context.Path);
                    columns.CloseComponent();
                    columns.AddMarkupContent(36, "\r\n                        ");

                    OpenColumn(columns, 37, "大小", context.Length, v => context.Length = v, () => context.Length);
                    // Replaces the default cell text with a readable size made from the raw byte
                    // count that FileInfo.Length reported.
                    columns.AddAttribute(42, "Template", (RenderFragment<TableColumnContext<FileData, long>>)(value => cell =>
                    {
                        cell.AddContent(43, TryConvertUtil.ToFileLengthDescription(value.Value));
                    }));
                    columns.CloseComponent();
                    columns.AddMarkupContent(44, "\r\n                        ");

                    OpenColumn(columns, 45, "最后修改时间", context.LastTime, v => context.LastTime = v, () => context.LastTime);
                    columns.CloseComponent();
                    columns.AddMarkupContent(50, "\r\n                        ");

                    // Binds Path only to give the action column a field type. Its Template ignores
                    // the value and uses the row's Read and Delete delegates instead.
                    OpenColumn(columns, 51, "操作", context.Path, v => context.Path = v, () => context.Path);
                    columns.AddAttribute(56, "Template", (RenderFragment<TableColumnContext<FileData, string>>)(value => cell =>
                    {
                        cell.OpenComponent<Button>(57);
                        // Read and Delete are assigned per row in OnInitializedAsync and wrap
                        // ReadFile and DeleteFile for that row.
                        cell.AddAttribute(58, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, value.Row.Read));
                        cell.AddAttribute(59, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(60, "查看")));
                        cell.CloseComponent();
                        cell.AddMarkupContent(61, "\r\n                                ");
                        cell.OpenComponent<Button>(62);
                        cell.AddAttribute(63, "style", "margin-left: 0.625rem;");
                        cell.AddAttribute(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, value.Row.Delete));
                        cell.AddAttribute(65, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(66, "删除")));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();
                }));
                main.CloseComponent();
                main.CloseElement();
                main.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Opens a TableColumn but does not close it, so callers must call CloseComponent after
        /// adding any Template. It uses sequence through sequence+4. FieldChanged writes an edited
        /// value back into the row through the given setter.
        /// </summary>
        private void OpenColumn<TType>(RenderTreeBuilder builder, int sequence, string text, TType field, Action<TType> fieldChanged, Expression<Func<TType>> fieldExpression)
        {
            builder.OpenComponent<TableColumn<FileData, TType>>(sequence);
            builder.AddAttribute(sequence + 1, "Text", text);
            builder.AddAttribute(sequence + 2, "Field", field);
            builder.AddAttribute(sequence + 3, "FieldChanged", EventCallback.Factory.Create<TType>(this, fieldChanged));
            builder.AddAttribute(sequence + 4, "FieldExpression", fieldExpression);
        }

        protected override async Task OnInitializedAsync()
        {
            // File enumeration runs on a worker thread so the UI is not blocked. The rows are
            // gathered in a list of their own and take the place of fileDatas only when complete,
            // so a render meanwhile never reads a list that is still being filled.
            await Invoke(() => Task.Run(() =>
             {
                 // If this folder does not exist, fileDatas is left as the empty list and the
                 // table shows no rows.
                 string logPath = System.IO.Path.Combine(FileSystem.AppDataDirectory, "logs");
                 if (Directory.Exists(logPath))
                 {
                     DirectoryInfo directoryInfo = new DirectoryInfo(logPath);
                     // Only *.csv files directly in the folder are listed; subfolders are not
                     // searched.
                     var logFiles = directoryInfo.GetFiles("*.csv");
                     var fileDatas = new List<FileData>();
                     foreach (var item in logFiles)
                     {
                         fileDatas.Add(new FileData
                         {
                             Name = item.Name,
                             Path = item.FullName,
                             Length = item.Length,
                             LastTime = item.LastWriteTime,
                         });
                     }

                     // The foreach variable is a new variable on each iteration, so each lambda
                     // captures its own row.
                     foreach (var file in fileDatas)
                     {
                         file.Delete = async () => await DeleteFile(file);
                         file.Read = async () => await ReadFile(file);
                     }
                     // Sorts by last write time, newest first. For example, files written at 10:00
                     // and at 09:00 appear in that order. Assigning the list is the last step, so
                     // it is replaced whole.
                     this.fileDatas = fileDatas.OrderByDescending(t => t.LastTime).ToList();
                 }
             }));
            await base.OnInitializedAsync();
        }

        public async Task DeleteFile(FileData file)
        {
            await Invoke(async () =>
            {
                // Any result other than Yes, including Cancel, returns without touching the disk
                // or the list.
                var dialogResult = await AlertDialog.ShowConfirm("确定要删除文件吗？", "操作提示", true, true, Size.Small, "确认", "取消");
                if (dialogResult != DialogResult.Yes) return;
                // The file is deleted before the row is removed, so if File.Delete throws, the row
                // stays in the table.
                File.Delete(file.Path);
                fileDatas.Remove(file);
                // Needed because the row was removed from the same list instance in place, which
                // the table cannot detect without a re-render.
                StateHasChanged();
            });
        }
        public async Task ReadFile(FileData file)
        {
            await Invoke(async () =>
            {
                // Opens ReadSystemLog and passes it the row's path. The parameter key comes from
                // nameof, so renaming the FilePath property keeps the key in step.
                await AlertDialog.ShowDialog<ReadSystemLog, DialogResult>(new DialogCompOption()
                {
                    Title = "查看日志文件",
                    Size = Size.ExtraExtraLarge,
                    ComponentParamters = new Dictionary<string, object?>()
                    {
                        {nameof(ReadSystemLog.FilePath),file.Path }
                    }
                });
            });
        }

        /// <summary>
        /// One table row per log file. Delete and Read are set in OnInitializedAsync and are what
        /// the row's buttons invoke.
        /// </summary>
        public class FileData
        {
            public string Name { get; set; }
            public string Path { get; set; }
            public long Length { get; set; }
            public DateTime LastTime { get; set; }
            public Action Delete { get; set; }
            public Action Read { get; set; }
        }
    }
}
