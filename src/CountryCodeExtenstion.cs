/*
 * Loads the dialing-code list once from a JSON text asset in Resources, keeps it in a static list
 * and answers index lookups and phone-number splitting against that list. The lookup methods read
 * the shared list directly, so they see an empty list until PopulateCountryCodes has filled it.
 * The nested response classes mirror the JSON shape the asset is parsed into.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using WOK.Data;

public static class CountryCodeExtenstion
{
    public static List<CountryCode> CountryCode = new();

    public static void PopulateCountryCodes(Action<List<CountryCode>> OnSuccess, Action<string> OnFailed)
    {
        // A non-empty list is reused without reloading; a load that produced an empty list is
        // retried on the next call.
        if (CountryCode.Count > 0)
        {
            OnSuccess?.Invoke(CountryCode);
            return;
        }

        // LoadCountryCodes runs synchronously, so the success or failure callback fires before
        // this method returns.
        LoadCountryCodes((response) =>
        {
            CountryCode = response.ResponseData.CountryCodes;
            OnSuccess?.Invoke(CountryCode);
        }, (error) =>
        {
            Debug.LogError(error);
            OnFailed?.Invoke(error);
        });
    }

    public static string GetCountryCode(int value)
    {
        // The value is a position in the list; one outside it throws ArgumentOutOfRangeException.
        return CountryCode[value].DialingCode;
    }

    public static int GetCountryIndex(string dialingCode)
    {
        // Returns -1 when no entry has exactly this dialing code.
        return CountryCode.FindIndex(x => x.DialingCode == dialingCode);
    }

    public static string[] SplitPhoneNumber(string phoneNumber)
    {
        Debug.Log(phoneNumber);
        // With no matching code the result is an empty code plus the whole number.
        string[] splited = { string.Empty, phoneNumber };

        // The longest code the number starts with wins, so a shorter code listed earlier that is
        // its prefix does not.
        for (int i = 0; i < CountryCode.Count; i++)
        {
            string dialCode = CountryCode[i].DialingCode;
            // Example: with codes "+4" and "+44" in that order, "+441234" first matches "+4", then
            // "+44" replaces it, giving {"+44", "1234"}.
            if (phoneNumber.StartsWith(dialCode) && dialCode.Length > splited[0].Length)
            {
                // Everything after the code is the local number.
                splited = new string[] { dialCode, phoneNumber.Substring(dialCode.Length) };
            }
        }

        return splited;
    }

    private static void LoadCountryCodes(Action<GetCountryCodesResponse> Response, Action<string> OnError)
    {
        TextAsset textAsset = Resources.Load<TextAsset>("ContryCode");

        if (textAsset != null)
        {
            JObject data = JsonConvert.DeserializeObject<JObject>(textAsset.text);
            GetCountryCodesResponse response = data.ToObject<GetCountryCodesResponse>();
            Response?.Invoke(response);
        }
        else
        {
            OnError?.Invoke("Failed to load text asset from Resources folder.");
        }
    }
}

#region REFLECTION CLASS
/// <summary>
/// Expected JSON: an object with "status", "message" and "data", where "data" holds a "Countries"
/// array.
/// </summary>
[Serializable]
public class GetCountryCodesResponse : ResponseData
{
    [JsonProperty("data")]
    public Data ResponseData;

    [Serializable]
    public class Data
    {
        [JsonProperty("Countries")]
        public List<CountryCode> CountryCodes;
    }
}

[Serializable]
public class ResponseData
{
    [JsonProperty("status")]
    public int Status;

    [JsonProperty("message")]
    public string Message;
}
#endregion
