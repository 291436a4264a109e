using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public struct UniWebViewMessage
{
    // The raw message string.
    public string rawMessage { get; private set; }

    // The "action" string in the url.
    public string scheme { get; private set; }

    // The "path" string in url. Do not contains the query string part. To get a value from query string, using args.
    public string path { get; private set; }

    // Agument extracted from the query string in url.
    public Dictionary<string, string> args { get; private set; }


    public UniWebViewMessage(string rawMessage) : this()
    {
        this.rawMessage = rawMessage;

        // Without "://" the scheme, path and args all stay null.
        string[] parts = rawMessage.Split(new []{"://"}, StringSplitOptions.None);

        if (parts.Length >= 2)
        {
            scheme = parts[0];

            // Mono won't handle Join with separator 4 parameters.
            string others = string.Empty;
            for (int i = 1; i < parts.Length; i++)
            {
                others += parts[i];
            }
            string[] urlParts = others.Split('?');
            path = urlParts[0].TrimEnd('/');
            args = new Dictionary<string, string>();

            if (urlParts.Length > 1)
            {
                string[] queries = urlParts[1].Split('&');
                foreach (string query in queries)
                {
                    // A query without '=' is skipped, anything after a second '=' is dropped, and
                    // a repeated key keeps its last value. Only values are unescaped, not keys.
                    string[] pair = query.Split('=');
                    if (pair.Length > 1)
                    {
                        args[pair[0]] = WWW.UnEscapeURL(pair[1]);
                    }
                }
            }
        }
    }
}
