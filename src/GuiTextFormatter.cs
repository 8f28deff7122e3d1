using UnityEngine;

/// <summary>
/// Форматирователь текста в GuiText
/// </summary>
[RequireComponent(typeof(GuiText))]
[ExecuteInEditMode]
public sealed class GuiTextFormatter : MonoBehaviour
{
    /// <summary>
    /// Форматированный Text ID
    /// </summary>
    [SerializeField][LocalizedTextID] private int m_FormatTextID;

    /// <summary>
    /// Форматированный Text
    /// </summary>
    private string m_FormatText;

    /// <summary>
    /// Форматированный Text ID
    /// </summary>
    public int TextID
    {
        get { return m_FormatTextID; }
        set
        {
            // Reloads the template only when the ID actually changes.
            if (m_FormatTextID == value) return;

            // Сохраняем и расассылаем новое значение
            m_FormatTextID = value;
            OnLanguageChanged();
        }
    }

    /// <summary>
    /// Включение
    /// </summary>
    private void OnEnable()
    {
        RegisterHandlers();
    }

    /// <summary>
    /// Выключение
    /// </summary>
    private void OnDisable()
    {
        UnregisterHandlers();
    }

    /// <summary>
    /// При разрушении
    /// </summary>
    private void OnDestroy()
    {
        UnregisterHandlers();
    }

    /// <summary>
    /// Форматировать текст
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    private string OnFormatText(string text)
    {
        // ID 0 passes text through unchanged; otherwise the text fills the template's {0}
        // placeholder.
        return m_FormatTextID != 0 ? string.Format(m_FormatText, text) : text;
    }

    /// <summary>
    /// Срабатывает при сменен языка
    /// </summary>
    private void OnLanguageChanged()
    {
        // The template is looked up again whenever the language changes.
        m_FormatText = (m_FormatTextID != 0) ? TextDatabase.Localize[m_FormatTextID] : string.Empty;
    }

    /// <summary>
    /// Зарегистрировать обработчики
    /// </summary>
    private void RegisterHandlers()
    {
        // ExecuteInEditMode means this also runs in the editor.
        TextDatabase.LanguageChanged += OnLanguageChanged;
        OnLanguageChanged();
        GuiText guiText = GetComponent<GuiText>();

        // Installs this component as the text's formatter while it is enabled.
        if (guiText != null) guiText.Formatter = OnFormatText;
    }

    /// <summary>
    /// Отключить обработчики
    /// </summary>
    private void UnregisterHandlers()
    {
        GuiText guiText = GetComponent<GuiText>();
        if (guiText != null) guiText.Formatter = null;

        // Removing a handler that is not subscribed does nothing, so the calls from OnDisable and
        // then OnDestroy are harmless.
        TextDatabase.LanguageChanged -= OnLanguageChanged;
    }
}
