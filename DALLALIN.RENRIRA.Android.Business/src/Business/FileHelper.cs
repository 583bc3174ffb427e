/*
 * Reads, lists and destroys files on local storage. GetFileStream opens an existing file for
 * reading. GetFileExplore builds a flat listing of one directory. KillFile overwrites a file's
 * bytes in chunks of 1,024,000 bytes, renames it to a random digit name in the same folder, then
 * deletes it. The methods are static and share no state.
 */
using System;
using System.Collections.Generic;
using DALLALIN.RENRIRA.Android.Model;
using System.IO;
using DALLALIN.RENRIRA.Android.Common;
using NLog;
using SQLite;
using Microsoft.Extensions.Configuration;
using System.Security.AccessControl;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 文件管理（包含文件资源管理）帮助类
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// 文件信息流
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static FileStream GetFileStream(string fileName)
        {
            // Stays null when the name is empty or no such file exists, so callers must check for
            // null. The caller owns the returned stream and must dispose it.
            FileStream stream = null;
            if (!string.IsNullOrEmpty(fileName))
            {
                if (File.Exists(fileName))
                {
                    // FileShare.ReadWrite lets other handles keep reading and writing the file
                    // while this read-only stream is open.
                    stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                }
            }
            return stream;
        }

        /// <summary>
        /// 获取文件夹下面的文件路劲详情
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<FileInformation> GetFileExplore(string path)
        {
            // Applied to the local-time LastWriteTime, giving 24-hour text that sorts in date
            // order.
            var DataTimeStr = "yyyy-MM-dd HH:mm:ss";

            List<FileInformation> list = new List<FileInformation>();
            DirectoryInfo folder = new DirectoryInfo(path);
            // Only immediate children are listed, directories first and then files. A path that
            // does not exist makes GetDirectories throw DirectoryNotFoundException.
            foreach (DirectoryInfo item in folder.GetDirectories())
            {
                list.Add(new FileInformation
                {
                    Name = item.Name,
                    FullName = item.FullName,
                    FileType = Model.FileType.文件夹,
                    LastWriteTime = item.LastWriteTime.ToString(DataTimeStr)
                });
            }

            foreach (FileInfo item in folder.GetFiles())
            {
                // Length is set only for files, so folder entries keep the property's default
                // value.
                list.Add(new FileInformation
                {
                    Name = item.Name,
                    FullName = item.FullName,
                    FileType = Model.FileType.文件,
                    LastWriteTime = item.LastWriteTime.ToString(DataTimeStr),
                    Length = item.Length
                });
            }
            return list;
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="deleteCount"></param>
        /// <param name="randomData"></param>
        /// <param name="blanks"></param>
        /// <returns></returns>
        public static Boolean KillFile(string filename, int deleteCount, Boolean randomData = true, Boolean blanks = false)
        {
            Boolean result = true;
            try
            {
                // Any failure in overwriting or renaming, including a missing file, goes to the
                // catch block, which falls back to a plain delete.
                using (FileStream TargetFile = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    FileInfo info = new FileInfo(filename);
                    long FileByteLenght = info.Length;//获得文件大小
                    long sum = 0;
                    byte[] DataArray = new byte[1024 * 1000];
                    // The loop actually ends when Read returns 0 at end of file; FileByteLenght
                    // only counts down alongside it.
                    while (FileByteLenght >= 0)
                    {
                        int ReadByteLenght = TargetFile.Read(DataArray, 0, 1024 * 1000);
                        if (ReadByteLenght == 0) break;

                        // Random mode fills the whole buffer, but only the first ReadByteLenght
                        // bytes are written. Otherwise zeros are used when blanks is set, or else
                        // the byte value of deleteCount. A deleteCount above 255 makes
                        // Convert.ToByte throw, which lands in the fallback delete.
                        if (randomData) { new Random().NextBytes(DataArray); }//把数组随机打乱进行继电  
                        else if (blanks) { for (int i = 0; i < ReadByteLenght; i++) { DataArray[i] = 0; } }
                        else { for (int i = 0; i < ReadByteLenght; i++) { DataArray[i] = Convert.ToByte(Convert.ToChar(deleteCount)); } }//把数组打乱为模糊数据进行继电

                        // Read has already moved the position past the chunk, so each pass seeks
                        // back to sum to overwrite the same bytes. With a deleteCount of 0 nothing
                        // is written.
                        for (int i = 0; i < deleteCount; i++)//定义继电次数(用来纠正)
                        {
                            TargetFile.Seek(sum, SeekOrigin.Begin);//把文件指针定义到最初的开始始置  
                            TargetFile.Write(DataArray, 0, ReadByteLenght); //向文件写入更改过的数据  
                        }
                        // sum holds the start offset of the next chunk. For example, a
                        // 1,500,000-byte file is handled as 1,024,000 bytes at offset 0, then
                        // 476,000 bytes at offset 1,024,000.
                        sum += ReadByteLenght;
                        FileByteLenght -= ReadByteLenght;
                    }
                }
                string emptyFilename = "";
                do
                {
                    Random RandomName = new Random();
                    string oldname = Path.GetFileName(filename);//获得文件原名
                    string floder = Path.GetDirectoryName(filename);//获得文件目录
                    // The new name has the original name's length plus 0–8 extra digits, each
                    // digit 0–8. For example, "a.txt" with lenght 3 gives an 8-digit name.
                    int lenght = RandomName.Next(9);
                    for (int i = 0; i < oldname.Length + lenght; i++)
                    {
                        emptyFilename += RandomName.Next(9);
                    }//根据遍历,建立一个随机文件名列表
                    emptyFilename = floder + "\\" + emptyFilename;//按照原文件路径新存放一个混乱的名字的文件
                } while (File.Exists(emptyFilename));
                File.Move(filename, emptyFilename);//文件储存位置移动，把文件移动到新存放位置，应该只是文件名不同而已
                File.Delete(emptyFilename); //删除经过移动的文件
            }
            catch
            {
                // If overwriting or renaming failed, a plain delete is tried. result becomes false
                // only when that delete also throws.
                try
                {
                    File.Delete(filename);
                }
                catch
                {
                    result = false;
                }
            }
            return result;
        }
    }
}
