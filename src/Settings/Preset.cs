using System.Collections.Generic;

namespace Minolio.SoundProcessor.Settings
{
    /// <summary>
    /// Класс настроек
    /// </summary>
    public class Preset
    {
        /// <summary>
        /// Название (необходимо для работы интерфейса пользователя, в остальном необходимости нет)
        /// </summary>
        public string Name;

        /// <summary>
        /// Верхняя частота (кГц)
        /// </summary>
        public int CutOffFruquency;

        /// <summary>
        /// Относительное усиление на каждую подоснову
        /// </summary>
        public List<int> Gains;

        /// <summary>
        /// Уровень шума
        /// </summary>
        public float NRLevel;

        /// <summary>
        /// Лимитер на компрессоре (мин. уровень)
        /// </summary>
        public float AGCMinLevel;

        /// <summary>
        /// Порог срабатывания на компрессоре
        /// </summary>
        public float CompressorThreshold;

        /// <summary>
        /// Тип направления микрофонов (0 - нет, 1 - низкий, 2 - средний, 3 - выской)
        /// </summary>
        public int DirectionControl;

        /// <summary>
        /// Если не произодится автонаведение (DirectionControl == 0), то этот параметр регулирует сдвиг
        /// </summary>
        public int DirectionControlAlpha;

        /// <summary>
        /// Направление на микшере (-1 - только левый канал, 1 - только правый)
        /// </summary>
        public int MixerStatus;

        /// <summary>
        /// Defaults give an inactive gain limit (AGCMinLevel 1, matching AGC's off state), no
        /// direction steering, a zero angle, an empty gain list, and a mix of the left channel
        /// only.
        /// </summary>
        public Preset(string Name)
        {
            this.Name = Name;
            this.CutOffFruquency = 0;
            this.Gains = new List<int>();
            this.NRLevel = 0;
            this.AGCMinLevel = 1.0f;
            this.CompressorThreshold = 0;
            this.DirectionControl = 0;
            this.DirectionControlAlpha = 0;
            this.MixerStatus = -1;
        }
    }
}
