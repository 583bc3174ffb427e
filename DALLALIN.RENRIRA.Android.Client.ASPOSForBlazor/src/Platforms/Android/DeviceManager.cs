/*
 * Lists the paths of entries under /dev/ whose names contain "tty". The directory is scanned once,
 * and the list is cached in a static field that every later call returns.
 */
using Java.IO;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Platforms.Android
{
    /// <summary>
    /// 设备参数
    /// </summary>
    public   class DeviceManager
    {

        /// <summary>
        /// 已连接设备设备列表
        /// </summary>
        private   static List<string> mDrivers;

        /// <summary>
        /// 获取TTY终端路径集合
        /// </summary>
        /// <returns></returns>
        public static async Task<List<string>> GetTtyDevicesPath()
        {

            // The scan runs only while the cache is null. Once it is set, later calls return the
            // same list, so devices that appear afterwards are not picked up.
            if (mDrivers==null)
            {
                mDrivers = new List<string>();

                var files= await new Java.IO.File("/dev/").ListFilesAsync();

                if (files.IsNullOrEmpty())
                {
                    mDrivers=new List<string>();
                }
                else
                {
                    foreach (var item in files)
                    {
                        if (item.Name.Contains("tty"))
                        {
                            mDrivers.Add(item.AbsolutePath);
                        }
                    }
                }
            }

            return mDrivers;
        }






    }
}
