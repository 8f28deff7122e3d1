using System.Collections;
using Extensions.Json;
using UnityEngine;
using Cloud;

/// <summary>
/// Для загрузки и выгрузки показателей игрока на сервер Cloud
/// </summary>
/// <remarks>
/// <para>
/// Автоматически инициализируется при загрузке приложения
/// </para>
/// </remarks>
public class CloudTelrotro
{
    /// <summary>
    /// Конфигурация Cloud для игры «Уборка 2»
    /// </summary>
    public static ConfigTelrotro Config { get; private set; }

    /// <summary>
    /// Сервис который используется для обработки запросов
    /// </summary>
    public static Cloud.Service Service { get; set; }

    /// <summary>
    /// Инициализировать CloudManager для отправки и загрузки
    /// данных игрока с сервера
    /// </summary>
    public static void Init()
    {
        // Config and Service are created once; later calls keep the existing objects.
        if (Config == null)
        {
            Config = new ConfigTelrotro();
            Service = new WebService(Config);
        }

        // Outside play mode (for example in the editor) the coroutine is not started, since
        // coroutines need a running game.
        if (Application.isPlaying)
        {
            Coroutines.Start(InitWithProxy());
        }
    }

    /// <summary>
    /// Инициализировать объект связью с удаленным сервером,
    /// перед использованием основного функционала
    /// </summary>
    private static IEnumerator InitWithProxy()
    {
        yield break;
    }
}
