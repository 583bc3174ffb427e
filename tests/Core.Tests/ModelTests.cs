/*
 * Checks that the API request envelope serializes with Newtonsoft.Json, its timestamp written as
 * year-month-day hour:minute:second with zero-padded fields and its other fields under their own
 * names.
 */
using System;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using Newtonsoft.Json;

namespace Core.Tests;

public class ModelTests
{
    [Fact]
    public void RequestEnvelope_SendsTimestampInTheSignedFormat()
    {
        var json = JsonConvert.SerializeObject(new RequestModel
        {
            app_key = "k", data = "{}", format = "json", name = "ruok", sign = "S", version = "1.0",
            timestamp = new DateTime(2026, 12, 13, 9, 5, 6)
        });
        Assert.Contains("\"timestamp\":\"2026-12-13 09:05:06\"", json);
        Assert.Contains("\"app_key\":\"k\"", json);
    }
}
