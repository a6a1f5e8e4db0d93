/*
 * Holds one shared HttpClient whose relative request paths resolve against a fixed translations
 * API address.
 */
using System;
using System.Net.Http;

internal class CppTranslationsHelper
{
    public static HttpClient m_HttpClient;

    static CppTranslationsHelper()
    {
        m_HttpClient = new HttpClient();
        m_HttpClient.BaseAddress = new Uri("https://translations.example/PrilelixTranslationsWebAPI/");
    }
}
