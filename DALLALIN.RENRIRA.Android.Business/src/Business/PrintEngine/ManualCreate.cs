using System;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine
{
    /// <summary>
    /// 手动创建打印项
    /// </summary>
    public class ManualCreate : Attribute
    {
    }
}
