/*
 * Holds one localized text entry: an integer key and one string per supported language.
 */
using UnityEngine;

public class Localization
    {
        public int Key;

        public string English;
        public string Korean;
        public string Japanese;
        public string Chinese;
        public string Spanish;
        public string Portuguese;
        public string French;
        public string Russian;
        public string German;
    }
