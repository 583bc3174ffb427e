/*
 * Shows the app's log files in a table, newest first, and opens a viewer dialog for a file when
 * its name is clicked. On initialization, the file list is read from InitBusiness on a pool thread
 * and turned into FileData rows. Each row gets a Read callback that calls ReadFile, and the rows
 * are stored in the fileDatas field that the table binds to. ReadFile passes only the file's full
 * path to ReadLogDialog as its FilePath parameter.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Dialogs;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Pages
{
    [Route("/log")]
    public class LogPage:BasePage
    {
        private const string CssScope = "b-fa6w4f3qum";
        /// <summary>
        /// 日志文件数据集合
        /// </summary>
        List<FileData> fileDatas = new List<FileData>();
        /// <summary>
        /// 加载
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            await Invoke(() => {
                // Task.Run moves the directory scan and the list building off the calling context,
                // and the field is written once, at the end.
                return Task.Run(() =>
                {
                    // This local list shadows the field, so rows are filled in away from the table
                    // and the table never renders a half-built list.
                    var fileDatas = new List<FileData>();
                    foreach (var fileInfo in new InitBusiness().GetLogFiles())
                    {
                        // Each FileInfo is copied into a FileData. Name is the bare file name,
                        // Path is the full path used later to open the file, and Length is the
                        // size in bytes.
                        fileDatas.Add(new FileData
                        {
                            Name = fileInfo.Name,
                            Path = fileInfo.FullName,
                            Length = fileInfo.Length,
                            LastTime = fileInfo.LastWriteTime
                        });
                    }
                    foreach (var file in fileDatas)
                    {
                        // Each Read closes over its own file, so clicking a row opens that row's
                        // path.
                        file.Read = async () => {
                            await ReadFile(file);
                        };
                    }
                    // The list is sorted after building and only then assigned, so the table sees
                    // the whole list, already ordered by last write time, newest first.
                    this.fileDatas = fileDatas.OrderByDescending(t => t.LastTime).ToList();
                });
            });
            await base.OnInitializedAsync();
        }
        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public async Task ReadFile(FileData file)
        {
            await Invoke(async () =>
            {
                // The dialog is shown at the largest preset size and gets only the path, so
                // reading the file's contents is left to ReadLogDialog.
                await AlertDialog.ShowDialog<ReadLogDialog, BootstrapBlazor.Components.DialogResult>(new DialogCompOption
                {
                    Title = "查看日志文件",
                    Size = BootstrapBlazor.Components.Size.ExtraExtraLarge,
                    ComponentParamters = new Dictionary<string, object>
                    {
                        ["FilePath"] = file.Path
                    }
                });
            });
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "log-container");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "log-header");
            builder.AddAttribute(5, CssScope);
            // The back control targets the setting route.
            builder.OpenComponent<GoBackNavComp>(6);
            builder.AddAttribute(7, "Url", "setting");
            builder.CloseComponent();
            builder.AddMarkupContent(8, "<div class=\"title\" b-fa6w4f3qum>日志文件</div>");
            builder.CloseElement();
            builder.OpenComponent<Table<FileData>>(9);
            builder.AddAttribute(10, "IsStriped", true);
            builder.AddAttribute(11, "IsBordered", true);
            builder.AddAttribute(12, "ShowEditButton", false);
            // Rows are virtualized with a fixed RowHeight of 30. Editing, the toolbar, the extend
            // buttons and multi-select are all turned off, so the table is read-only apart from
            // the name link.
            builder.AddAttribute(13, "ScrollMode", ScrollMode.Virtual);
            builder.AddAttribute(14, "RowHeight", 30f);
            builder.AddAttribute(15, "PageItems", 20);
            builder.AddAttribute(16, "IsMultipleSelect", false);
            // Items reads the field at render time. A render before loading completes shows the
            // initial empty list, and the render after OnInitializedAsync finishes shows the
            // loaded, sorted one.
            builder.AddAttribute(17, "Items", (IEnumerable<FileData>)fileDatas);
            builder.AddAttribute(18, "ShowToolbar", false);
            builder.AddAttribute(19, "ShowExtendButtons", false);
            builder.AddAttribute(20, "ShowLoading", true);
            // TableColumns is built per row context. Each column gets Field, FieldChanged and
            // FieldExpression, the three attributes that binding a column's Field expands into,
            // and sequence numbers restart at 0 inside this nested builder.
            builder.AddAttribute(21, "TableColumns", (RenderFragment<FileData>)(context => columns =>
            {
                columns.OpenComponent<TableColumn<FileData, string>>(0);
                columns.AddAttribute(1, "Text", "文件名");
                columns.AddAttribute(2, "Field", context.Name);
                columns.AddAttribute(3, "FieldChanged", EventCallback.Factory.Create<string>(this, name => context.Name = name));
                columns.AddAttribute(4, "FieldExpression", (Expression<Func<string>>)(() => context.Name));
                columns.AddAttribute(5, "Template", (RenderFragment<TableColumnContext<FileData, string>>)(cell => cellBuilder =>
                {
                    cellBuilder.OpenElement(0, "a");
                    cellBuilder.AddAttribute(1, "style", "color: #409eff;");
                    // Clicking the name invokes the row's Read callback that was set during
                    // loading, which calls ReadFile for that row.
                    cellBuilder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, cell.Row.Read));
                    cellBuilder.AddAttribute(3, CssScope);
                    cellBuilder.AddContent(4, cell.Value);
                    cellBuilder.CloseElement();
                }));
                columns.CloseComponent();

                columns.OpenComponent<TableColumn<FileData, long>>(6);
                columns.AddAttribute(7, "Text", "大小");
                columns.AddAttribute(8, "Field", context.Length);
                columns.AddAttribute(9, "FieldChanged", EventCallback.Factory.Create<long>(this, length => context.Length = length));
                columns.AddAttribute(10, "FieldExpression", (Expression<Func<long>>)(() => context.Length));
                columns.AddAttribute(11, "Template", (RenderFragment<TableColumnContext<FileData, long>>)(cell => cellBuilder =>
                {
                    // The size cell shows the byte count through
                    // TryConvertUtil.ToFileLengthDescription instead of the raw long.
                    cellBuilder.AddContent(0, TryConvertUtil.ToFileLengthDescription(cell.Value));
                }));
                columns.CloseComponent();

                // This column has no Template, so the table renders LastTime in its own default
                // DateTime format.
                columns.OpenComponent<TableColumn<FileData, DateTime>>(12);
                columns.AddAttribute(13, "Text", "最后修改时间");
                columns.AddAttribute(14, "Field", context.LastTime);
                columns.AddAttribute(15, "FieldChanged", EventCallback.Factory.Create<DateTime>(this, lastTime => context.LastTime = lastTime));
                columns.AddAttribute(16, "FieldExpression", (Expression<Func<DateTime>>)(() => context.LastTime));
                columns.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// 文件数据类
        /// </summary>
        public class FileData
        {
            /// <summary>
            /// 文件名
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// 文件路径
            /// </summary>
            public string Path { get; set; }
            /// <summary>
            /// 文件大小
            /// </summary>
            public long Length { get; set; }
            /// <summary>
            /// 最后修改时间
            /// </summary>
            public DateTime LastTime { get; set; }
            /// <summary>
            /// 查看
            /// </summary>
            public Action Read { get; set; }
        }
    }
}
