/*
 * Renders and narrates one book page. IEInit picks a mode based on whether text assets and audio
 * clips exist, and in the text modes it creates one text box per item and parses that item's
 * subtitle file. IERead plays an item's clip and, every frame, highlights the subtitle line whose
 * time window contains the playback time. It restores normal colors when playback ends or Stop
 * clears IsReading. The private lists are filled in item order, so their indexes line up with
 * AudioClips, Positions, Dimensions and the color lists, which must be set before IEInit.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using RenroTix.SimpleJSON;

public class PageLoader : MonoBehaviour
{
    public Image BgImage;
    public Transform NarrationPlaceHolder;
    public AudioSource MyAudioSource;

    private List<Text> _textComps = new List<Text>();
    /// <summary>
    /// One list per item; each entry is a tab-split subtitle line holding start seconds, end
    /// seconds and text.
    /// </summary>
    private List<List<string[]>> _subtitleListList = new List<List<string[]>>();
    /// <summary>
    /// Subtitle list of the item being read, also used as scratch while InitSubtitleList builds a
    /// list.
    /// </summary>
    private List<string[]> _subtitleList;
    /// <summary>
    /// For each item, the text column of every subtitle line, from which the colored strings are
    /// rebuilt.
    /// </summary>
    private List<string[]> _subtitleList_text = new List<string[]>();
    private float _audioTime;
    private Mode _mode;
    #region Properties
    public int ItemCount { get; set; }

    public List<AudioClip> AudioClips { get; set; }

    public List<TextAsset> TextAssets { get; set; }

    public List<Vector2> Positions { get; set; }

    public List<Vector2> Dimensions { get; set; }

    public List<string> TextNormalColors { get; set; }

    public List<string> TextHighlightColors { get; set; }

    public int FontSize { get; set; }

    public bool IsReading { get; set; }


    private enum Mode
    {
        AudioWithText,
        NoAudio,
        NoText,
        NoAudioNoText
    }
    #endregion

    #region IEnumerator
    public IEnumerator IEInit()
    {
        // For example, text assets without audio give NoAudio, which shows text but plays nothing
        // in IERead.
        if (Util.IsListNullOrEmpty(TextAssets) && Util.IsListNullOrEmpty(AudioClips))
        {
            _mode = Mode.NoAudioNoText;
        }
        else if (!Util.IsListNullOrEmpty(TextAssets) && Util.IsListNullOrEmpty(AudioClips))
        {
            _mode = Mode.NoAudio;
        }
        else if (Util.IsListNullOrEmpty(TextAssets) && !Util.IsListNullOrEmpty(AudioClips))
        {
            _mode = Mode.NoText;
        }
        else
        {
            _mode = Mode.AudioWithText;
        }

        switch (_mode)
        {
            case Mode.AudioWithText:
                // Positions, Dimensions, TextAssets and the color lists need at least ItemCount
                // entries.
                for (int i = 0; i < ItemCount; i++)
                {
                    CreateText(i);
                    InitSubtitleList(i);
                }
                break;
            case Mode.NoAudio:
                for (int i = 0; i < ItemCount; i++)
                {
                    CreateText(i);
                    InitSubtitleList(i);
                }
                break;
            case Mode.NoText:
                break;
            case Mode.NoAudioNoText:
                break;
        }
        yield break;
    }

    public IEnumerator IERead(int _partIndex)
    {
        // NoAudio and NoAudioNoText skip straight to the rest wait at the end.
        switch (_mode)
        {
            case Mode.AudioWithText:
                ResetText(_partIndex);
                _subtitleList = _subtitleListList[_partIndex];
                PlayAudioClip(_partIndex);


                // Ends when the clip finishes or Stop is called; nothing here sets IsReading to
                // true, so it must be true before reading starts.
                while (MyAudioSource.isPlaying && IsReading)
                {
                    for (int i = 0; i < _subtitleList.Count; i++)
                    {
                        // Invariant parsing reads "1.5" the same under every device locale. The
                        // bounds are strict, so a line "1.2\t3.4\tHello" is lit only while the
                        // time is between 1.2 and 3.4.
                        if (MyAudioSource.time > float.Parse(_subtitleList[i][0], CultureInfo.InvariantCulture) && MyAudioSource.time < float.Parse(_subtitleList[i][1], CultureInfo.InvariantCulture))
                        {
                            Highlight(_partIndex, _subtitleList[i][2], i);
                        }
                    }

                    yield return null;
                }
                MyAudioSource.Stop();
                // Rewinding means the next read of this item starts at the beginning.
                MyAudioSource.time = 0;
                ResetText(_partIndex);

                break;
            case Mode.NoText:

                PlayAudioClip(_partIndex);
                while (MyAudioSource.isPlaying && IsReading)
                {
                    yield return null;
                }
                MyAudioSource.Stop();
                MyAudioSource.time = 0;
                break;
        }

        // Every mode waits the configured rest time after reading.
        yield return new WaitForSeconds(Settings.Local.PageRestTimeAfterReading.Value);
    }

    public void Stop()
    {
        IsReading = false;
    }

    public void Restart()
    {
        // Only rewinds the clip; playback is not started.
        MyAudioSource.time = 0;
    }

    public IEnumerator IETurnLeftToRight()
    {
        BgImage.fillClockwise = true;
        HideSubText();
        while (BgImage.fillAmount > 0)
        {
            // Each step lowers the fill by PageTurnSpeed and waits that many seconds; for example,
            // 0.05 gives 20 steps of 0.05 s, or about one second, and the fill is then clamped to
            // 0.
            BgImage.fillAmount -= Settings.Local.PageTurnSpeed.Value;
            yield return new WaitForSeconds(Settings.Local.PageTurnSpeed.Value);
        }
        BgImage.fillAmount = 0;
    }

    public IEnumerator IETurnRightToLeft()
    {
        // The turn is the same as the left-to-right one apart from the fill direction.
        BgImage.fillClockwise = false;
        HideSubText();
        while (BgImage.fillAmount > 0)
        {
            BgImage.fillAmount -= Settings.Local.PageTurnSpeed.Value;
            yield return new WaitForSeconds(Settings.Local.PageTurnSpeed.Value);
        }
        BgImage.fillAmount = 0;
    }

    public void FadeIn()
    {
        BgImage.fillAmount = 1;
        ShowSubText();
    }
    #endregion

    #region For reading text
    private void ResetText(int _partIndex)
    {
        if (Util.IsListNullOrEmpty(TextAssets))
        {
            return;
        }
        // The stored plain text is cloned so that adding color tags does not overwrite it.
        string[] subTextNormalColor = (string[])_subtitleList_text[_partIndex].Clone();
        string parseText = string.Empty;
        for (int i = 0; i < subTextNormalColor.Length; i++)
        {
            //change color of text appearing
            subTextNormalColor[i] = "<color='" + TextNormalColors[_partIndex] + "'>" + Fit(subTextNormalColor[i]) + "</color>";

            parseText += subTextNormalColor[i];
        }
        RenderText(_partIndex, parseText);
    }

    private void RenderText(int _partIndex, string _text)
    {
        _textComps[_partIndex].supportRichText = true;
        _textComps[_partIndex].text = _text;
    }

    private void Highlight(int _partIndex, string _subText, int _index)
    {
        string[] subTextHighlight = (string[])_subtitleList_text[_partIndex].Clone();
        string parseText = string.Empty;
        for (int i = 0; i < subTextHighlight.Length; i++)
        {
            // Matching both the text and the index lights only the current occurrence when the
            // same words appear twice.
            if (_subText == subTextHighlight[i] && i == _index)
            {
                //change color of text highlight
                subTextHighlight[i] = "<color='" + TextHighlightColors[_partIndex] + "'>" + Fit(subTextHighlight[i]) + "</color>";
            }
            else
            {
                //change color of text appearing
                subTextHighlight[i] = "<color='" + TextNormalColors[_partIndex] + "'>" + Fit(subTextHighlight[i]) + "</color>";
            }
            parseText += subTextHighlight[i];
        }
        RenderText(_partIndex, parseText);
    }

    private string Fit(string _param)
    {
        // The "<br>" marker is removed and a line break appended, and every piece gets a trailing
        // space, so "end.<br>" becomes "end.\r\n ".
        if (_param.Contains("<br>"))
        {
            _param = _param.Replace("<br>", string.Empty);
            _param += "\r\n";
        }

        _param = _param + " ";

        return _param;
    }

    public void ShowSubText()
    {
        // Nothing is toggled on a page without items.
        if (ItemCount > 0)
        {
            foreach (Transform childObject in NarrationPlaceHolder)
            {
                childObject.gameObject.SetActive(true);
            }
        }
    }

    public void HideSubText()
    {
        if (ItemCount > 0)
        {
            foreach (Transform childObject in NarrationPlaceHolder)
            {
                childObject.gameObject.SetActive(false);
            }
        }
    }
    #endregion

    private void PlayAudioClip(int _index)
    {
        AudioClip _audioClip = AudioClips[_index];
        // The position is reset only when switching to a clip with another name; the same clip
        // carries on from its current time.
        if (MyAudioSource.clip != null && _audioClip.name != MyAudioSource.clip.name)
        {
            MyAudioSource.time = 0;
        }
        MyAudioSource.clip = _audioClip;
        MyAudioSource.Play();
    }

    #region Create Text and Init SubtitleList
    private void CreateText(int itemIndex)
    {
        GameObject pageText = Instantiate(PrefabPool.Instance.PageText);
        pageText.transform.SetParent(NarrationPlaceHolder, false);

        RectTransform rect = pageText.GetComponent<RectTransform>();
        rect.anchoredPosition = Positions[itemIndex];
        rect.sizeDelta = Dimensions[itemIndex];

        Text myText = rect.transform.Find("Text").GetComponent<Text>();
        myText.fontSize = FontSize;
        myText.resizeTextMaxSize = myText.fontSize;
        // The maximum size is FontSize, and both the minimum and the actual size become FontSize
        // minus 20 with best fit on; for example, 60 gives a range of 40 to 60.
        myText.resizeTextMinSize = (myText.fontSize = myText.fontSize - 20);
        myText.resizeTextForBestFit = true;

        _textComps.Add(myText);
    }

    private void InitSubtitleList(int _index)
    {
        _subtitleList = new List<string[]>();
        // Blank lines are dropped, and both Windows and Unix line endings are accepted.
        string[] tempText = TextAssets[_index].text.Trim().Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        string[] subText = new string[tempText.Length];

        for (int i = 0; i < tempText.Length; i++)
        {
            // Each line needs at least three tab-separated fields, the third being the shown text;
            // consecutive tabs count as one because empty entries are removed.
            string[] subtitleSplit = tempText[i].Split(new string[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);
            subText[i] = subtitleSplit[2];
            _subtitleList.Add(subtitleSplit);
        }

        _subtitleListList.Add(_subtitleList);

        string parseText = string.Empty;

        for (int i = 0; i < subText.Length; i++)
        {
            parseText += Fit(subText[i]);
        }
        _subtitleList_text.Add(subText);
        // The first render shows plain text without color tags.
        RenderText(_index, parseText);
    }
    #endregion

}
