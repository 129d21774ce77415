/*
 * Initializes Unity Gaming Services once at startup with the environment named by the public
 * field, "production" by default; an initialization error is only logged.
 */
using System;
using Unity.Services.Core;
using Unity.Services.Core.Environments;
using UnityEngine;

public class GamingServices : MonoBehaviour
{

    public string environment = "production";

    async void Start()
    {
        try
        {
            var options = new InitializationOptions()
                .SetEnvironmentName(environment);

            await UnityServices.InitializeAsync(options);
        }
        catch (Exception exception)
        {
            Debug.LogError(exception.ToString());
        }
    }

}
