/*
 * Turns driver error codes into Chinese description text through a static table keyed by each
 * code's integer value; GetErrorContent returns both the integer and its text.
 */
using System.Collections;

namespace IxraDex.DeviceDriver
{
    public class ErrorHandler
    {
        #region 错误码特性提示    
        /// <summary>
        /// Filled through Add, so two ErrorCode members sharing one integer would throw when the
        /// type initializes; Success and NoError map to empty text.
        /// </summary>
        private static Hashtable ht = new Hashtable()
        {
            { (int)ErrorCode.OperateTimeout, "网络异常" },
            { (int)ErrorCode.Success, "" },
            { (int)ErrorCode.GenericError, "运行异常" },
            { (int)ErrorCode.AlreadyExits, "对象已存在" },
            { (int)ErrorCode.NotExits, "对象不存在" },
            { (int)ErrorCode.InvalidParam, "参数错误" },
            { (int)ErrorCode.InternalError, "调用错误" },
            { (int)ErrorCode.UnImplemented, "功能未实现" },
            { (int)ErrorCode.NoError, "" },
            { (int)ErrorCode.Offline, "通信断开" },
            { (int)ErrorCode.GroupReadOverLength, "整块数据批量读取超出整机地址空间" },
            { (int)ErrorCode.BuffToDicErr, "转化错误" },
            { (int)ErrorCode.TagNotCaChe, "缓存区找不到tagID" },
            { (int)ErrorCode.Undefined, "未定义" },
            { (int)ErrorCode.SysRetuen, "系统返回值" }
        };
        #endregion

        #region 错误码帮助方法
        /// <summary>
        /// 获取异常描述
        /// </summary>
        /// <param name="ec">错误码</param>
        /// <param name="errCode">错误码</param>
        /// <param name="errText">错误描述</param>
        public static void GetErrorContent(ErrorCode ec, out int errCode, out string errText)
        {
            // The int is the key because the table holds boxed ints, which a boxed ErrorCode would
            // not match.
            errCode = (int)ec;
            // A code with no entry makes the indexer return null, and ToString then throws.
            errText = ht[errCode].ToString();
        }
        #endregion
    }
}
