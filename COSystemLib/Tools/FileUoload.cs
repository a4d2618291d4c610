/*
 * Reads upload storage settings from appSettings and splits a file name into its base name and
 * extension.
 */
using System.Configuration;
using System.IO;

namespace COSystemLib.Tools
{
    /// <summary>
    /// 上传文件的存放设置（appSettings：UserPhotoPath 员工照片目录，ISOSS 是否存放于对象存储）
    /// </summary>
    public class FileUoload
    {
        public static string GetUserPhotoPath
        {
            get { return ConfigurationManager.AppSettings["UserPhotoPath"] ?? string.Empty; }
        }

        public static bool ISOSS
        {
            // Returns true only when ISOSS is exactly "1"; a missing entry or any other value
            // gives false.
            get { return ConfigurationManager.AppSettings["ISOSS"] == "1"; }
        }

        /// <summary>
        /// 拆分文件名：pre 为不含扩展名的部分，suffix 为扩展名（含点）
        /// </summary>
        public void GetSuffix(string fileName, ref string pre, ref string suffix)
        {
            // For "photo.tar.gz", pre is "photo.tar" and suffix is ".gz"; a name with no dot gives
            // an empty suffix, and null is treated as empty.
            suffix = Path.GetExtension(fileName ?? string.Empty);
            pre = Path.GetFileNameWithoutExtension(fileName ?? string.Empty);
        }
    }
}
