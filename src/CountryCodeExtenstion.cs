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
        // The codes are cached after the first load; later calls return the same list right away.
        if (CountryCode.Count > 0)
        {
            OnSuccess?.Invoke(CountryCode);
            return;
        }

        LoadCountryCodes((response) =>
        {
            // On a successful load the cache is replaced by the parsed list.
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
        // Throws if the index is outside the loaded list, including when nothing has been loaded
        // yet.
        return CountryCode[value].DialingCode;
    }

    public static int GetCountryIndex(string dialingCode)
    {
        // Returns -1 when no entry has this dialing code.
        return CountryCode.FindIndex(x => x.DialingCode == dialingCode);
    }

    public static string[] SplitPhoneNumber(string phoneNumber)
    {
        Debug.Log(phoneNumber);
        // When no code matches, the result is an empty code followed by the whole number.
        string[] splited = { string.Empty, phoneNumber };

        // The first code found anywhere in the number wins, in list order, so a shorter code
        // listed earlier can match before a longer one.
        for (int i = 0; i < CountryCode.Count; i++)
        {
            string dialCode = CountryCode[i].DialingCode;
            if (phoneNumber.Contains(dialCode))
            {
                // If the code appears more than once, only the text after its first occurrence is
                // kept in the second slot.
                splited = phoneNumber.Split(dialCode);
                splited[0] = dialCode;
                return splited;
            }
        }

        return splited;
    }

    private static void LoadCountryCodes(Action<GetCountryCodesResponse> Response, Action<string> OnError)
    {
        // The asset name must match the file under Resources exactly.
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
