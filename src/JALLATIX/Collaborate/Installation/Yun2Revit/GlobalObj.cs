/*
 * Shares static product tables keyed by product id: display names, install folder names relative
 * to a common parent, and a one-entry cloud mapping. The first two tables are keyed by the same
 * pair of Constant ids, XTProductID and XTModelServerProductID.
 */
using System.Collections.Generic;

namespace JALLATIX.Collaborate.Installation.Yun2Revit
{
    /// <summary>
    /// The dictionaries are built once when the class initializes, and their getters hand out the
    /// same mutable instances, so every caller sees any change.
    /// </summary>
    public static class GlobalObj
    {
        /// <summary>
        /// 是否加密安装日志
        /// </summary>
        public static bool ApplyEncryptionConfig { get; set; }

        /// <summary>
        /// 本安装程序管理的产品
        /// </summary>
        public static IDictionary<uint, string> ProductDic { get; } = new Dictionary<uint, string>
        {
            { Constant.XTProductID, "协同大师" },
            { Constant.XTModelServerProductID, "协同大师模型服务端" }
        };

        /// <summary>
        /// 产品的安装目录名
        /// </summary>
        public static IDictionary<uint, string> DELETE_PRODUCTS_DICTIONARY { get; } = new Dictionary<uint, string>
        {
            { Constant.XTProductID, @"JALLATIX Collaborate\TeamworkMaster" },
            { Constant.XTModelServerProductID, @"JALLATIX Collaborate\" + Constant.RevitServerModelMgrDirName }
        };

        /// <summary>
        /// 云端产品 Id 对应的 Revit 产品
        /// </summary>
        public static IDictionary<uint, string> XA_C2R_DICTIONARY { get; } = new Dictionary<uint, string>
        {
            { 10, "Revit" }
        };
    }
}
