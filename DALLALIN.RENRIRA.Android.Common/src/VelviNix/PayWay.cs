namespace VelviNix
{
    /// <summary>
    /// 支付方式（网关 pay_way：1微信 2支付宝 3银联）
    /// </summary>
    public enum PayWay
    {
        微信支付 = 1,
        WX = 1,
        ZFB = 2,
    }
}
