using System;
using UnityEngine;

/// <summary>Class, that extends basic <see cref="System.String"/> with convenient functions used to produce rich logs</summary>
public static class StringLoggingExtensions
{
    #region Color

    /// <summary>Colorizes the text</summary>
    /// <param name="message">Text to colorize</param>
    /// <param name="color">Color used to tint the text using rich logs</param>
    /// <returns>Colored message, tinted with the given <see cref="Colors"/> value</returns>
    public static string Colored(this string message, Colors color)
    {
        // The enum member name becomes the tag value, so members must be names rich text
        // recognizes, e.g. "red".
        return string.Format("<color={0}>{1}</color>", color.ToString(), message);
    }

    /// <summary>Colorizes the text</summary>
    /// <param name="message">Text to colorize</param>
    /// <param name="colorCode">Color used to tint the text using rich logs</param>
    /// <returns>Colored message, tinted with specified color:
    /// <code>
    /// "Hello world!".Colored("#0000ff")
    /// </code>
    /// </returns>
    public static string Colored(this string message, string colorCode)
    {
        // colorCode is inserted verbatim, so names and "#RRGGBB" or "#RRGGBBAA" both work.
        // "Hi".Colored("#0000ff") gives "<color=#0000ff>Hi</color>".
        return string.Format("<color={0}>{1}</color>", colorCode, message);
    }

    #endregion

    #region Size

    /// <summary>Sizes the text</summary>
    /// <param name="message">Text to resize</param>
    /// <param name="size">Size used to scale the text using rich logs</param>
    /// <returns>Resized message:
    /// <code>
    /// "Hello world!".Sized(13)
    /// </code>
    /// </returns>
    public static string Sized(this string message, int size)
    {
        // "Hi".Sized(13) gives "<size=13>Hi</size>".
        return string.Format("<size={0}>{1}</size>", size, message);
    }

    #endregion

    #region Bold

    /// <summary>Bolds the text</summary>
    /// <param name="message">Text to bold</param>
    /// <returns>Bolded message:
    /// <code>
    /// "Hello world!".Bold()
    /// </code>
    /// </returns>
    public static string Bold(this string message)
    {
        // message is not escaped, so tags inside it are rendered too. Calls nest:
        // "Hi".Bold().Italics() gives "<i><b>Hi</b></i>".
        return string.Format("<b>{0}</b>", message);
    }

    #endregion

    #region Italics

    /// <summary>Italicizes the text</summary>
    /// <param name="message">Text to italicize</param>
    /// <returns>Italicized message:
    /// <code>
    /// "Hello world!".Italics()
    /// </code>
    /// </returns>
    public static string Italics(this string message)
    {
        return string.Format("<i>{0}</i>", message);
    }

    #endregion
}
