using System;
using System.IO;

namespace Models.DBRealization;

public static class StaticConfiguration
{
    private static DBModel? _dbModel;

    /// <summary>
    /// Долгоживущий контекст базы, из которой окна показывают и в которую сохраняют отчёты.
    /// Пересоздаётся, если путь к базе сменился.
    /// </summary>
    public static DBModel DBModel => _dbModel is { } db && db.Path == DBPath ? db : _dbModel = new DBModel(DBPath);

    /// <summary>
    /// Файл локальной базы: переменная окружения CLIENT_APP_DB, иначе файл в папке данных пользователя.
    /// </summary>
    public static string DBPath => Environment.GetEnvironmentVariable("CLIENT_APP_DB") is { Length: > 0 } path
        ? path
        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Client_App", "Local.RAODB");

    /// <summary>
    /// Папка паспортов: переменная окружения CLIENT_APP_PASSPORTS, иначе папка рядом с базой.
    /// </summary>
    public static string PasFolderPath => Environment.GetEnvironmentVariable("CLIENT_APP_PASSPORTS") is { Length: > 0 } path
        ? path
        : Path.Combine(Path.GetDirectoryName(DBPath)!, "Passports");
}
