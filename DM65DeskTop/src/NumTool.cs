/*
 * Scales float readings between the standard unit and prefixed levels in powers of 1000;
 * ToCustomValue goes from standard to a level, and ToAssignLevelValue goes from one level to
 * another through the standard value.
 */
namespace DM65DeskTop
{
    /// <summary>
    /// 数值单位换算
    /// </summary>
    public static class NumTool
    {
        /// <summary>
        /// 标准单位的值转换到指定单位
        /// </summary>
        public static float ToCustomValue(this float value, UnitLevel level)
        {
            // M and K divide the standard value, while m, u and n multiply it: 0.0025 to m gives
            // 2.5. Any other level, std included, returns the value unchanged.
            switch (level)
            {
                case UnitLevel.M:
                    return value.ToMValue();
                case UnitLevel.K:
                    return value.ToKValue();
                case UnitLevel.m:
                    return value.TomValue();
                case UnitLevel.u:
                    return value.TouValue();
                case UnitLevel.n:
                    return value.TonValue();
                default:
                    return value;
            }
        }

        public static float ToMValue(this float value)
        {
            return value / 1000000f;
        }

        public static float ToKValue(this float value)
        {
            return value / 1000f;
        }

        public static float TomValue(this float value)
        {
            return value * 1000f;
        }

        public static float TouValue(this float value)
        {
            // u multiplies by 1000 twice and n three times; a float keeps about seven significant
            // digits, so very large results lose precision.
            return value * 1000f * 1000f;
        }

        public static float TonValue(this float value)
        {
            return value * 1000f * 1000f * 1000f;
        }

        /// <summary>
        /// 从旧单位换算到新单位
        /// </summary>
        public static float ToAssignLevelValue(this float value, UnitLevel oldUnitLevel, UnitLevel newUnitLevel)
        {
            float standardValue;
            // The old level is undone first to get the standard value, then the new one is
            // applied: 2500 at m is 2.5 standard, which at K is 0.0025.
            switch (oldUnitLevel)
            {
                case UnitLevel.M:
                    standardValue = value * 1000f * 1000f;
                    break;
                case UnitLevel.K:
                    standardValue = value * 1000f;
                    break;
                case UnitLevel.m:
                    standardValue = value / 1000f;
                    break;
                case UnitLevel.u:
                    standardValue = value / 1000f / 1000f;
                    break;
                case UnitLevel.n:
                    standardValue = value / 1000f / 1000f / 1000f;
                    break;
                default:
                    standardValue = value;
                    break;
            }
            return standardValue.ToCustomValue(newUnitLevel);
        }
    }
}
