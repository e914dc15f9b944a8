/*
 * A settings popup that binds sliders to map zoom and to the sound, ambient and combat mixer
 * volumes, plus a button that swaps the menu. Initialize loads the current values into the sliders
 * with clicks disabled. After that, each slider callback pushes its change straight to the map
 * model or to SettingScene, and closing the popup saves PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using QuareVia;
using FunSound;

namespace Dungeon
{
    public class GameSettingsModel : PopupModel
    {
        [Header("Game Settings")]
        [SerializeField] private Slider m_zoomSlider;
        [SerializeField] private Slider m_soundSlider;
        [SerializeField] private Slider m_ambientSlider;
        [SerializeField] private Slider m_combatSlider;
        [Header("Audio")]
        [SerializeField] private SoundSource m_weaponSource;
        [SerializeField] private SoundClip m_weaponTest;

        private MapModel m_mapModel = null;
        private MenuModel m_menuModel = null;
        private bool m_inCombat = false;

        public void Initialize(string heading, MapModel mapModel, MenuModel menuModel, bool inCombat)
        {
            InitializeHeading(heading, ExitHandler, PopupModel.Close.YES);
            m_mapModel = mapModel;
            m_menuModel = menuModel;
            m_inCombat = inCombat;
            // Block anything from accidentally assigning sliders
            InputBase.DisableClicks();
            // Assign slider values
            m_zoomSlider.minValue = m_mapModel.zoomDistanceMin;
            m_zoomSlider.maxValue = m_mapModel.zoomDistanceMax;
            m_zoomSlider.value = m_mapModel.zoomDistance;
            m_soundSlider.value = SettingScene.GetVolume(Master.Mixer.SOUND);
            m_ambientSlider.value = SettingScene.GetVolume(Master.Mixer.AMBIENT);
            m_combatSlider.value = SettingScene.GetVolume(Master.Mixer.COMBAT);
            InputBase.EnableClicks();
        }

        public void ButtonZoom(float value)
        {
            // The slider value is truncated to an int, so 7.8 zooms to 7.
            m_mapModel.SetZoom((int)value);
        }

        public void ButtonSound(float value)
        {
            SettingScene.SetVolumeAndFade(Master.Mixer.SOUND, value, 0f);
            // Each change plays the weapon test clip so the new level can be heard.
            m_weaponSource.Play(m_weaponTest);
        }

        public void ButtonAmbient(float value)
        {
            // In combat the ambient level goes through SetVolume rather than SetVolumeAndFade;
            // both calls pass 0 as the third argument.
            if (m_inCombat)
            {
                SettingScene.SetVolume(Master.Mixer.AMBIENT, value, 0f);
            }
            else
            {
                SettingScene.SetVolumeAndFade(Master.Mixer.AMBIENT, value, 0f);
            }
        }

        public void ButtonCombat(float value)
        {
            SettingScene.SetVolumeAndFade(Master.Mixer.COMBAT, value, 0f);
        }

        public void ButtonMenuSwap()
        {
            m_menuModel.SwapMenu();
        }

        private void ExitHandler()
        {
            // Writes any pending PlayerPrefs to storage when the popup is closed.
            PlayerPrefs.Save();
        }
    }
}
