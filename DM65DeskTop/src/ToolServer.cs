/*
 * Static helpers for turning text into numbers and for formatting measurement values with
 * engineering prefixes. Most formatting methods share one pattern: strip the sign, choose a scale
 * by comparing the magnitude with powers of 1000, multiply or divide into that scale, then restore
 * the sign. ToCustomValue and ToCustomValuWithoutUnite take the target prefix from the caller and
 * only rescale. Parsing goes through float.TryParse, int.TryParse or decimal.Parse, all with the
 * current culture.
 */
using KeySightAdapter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace DM65DeskTop
{
    /// <summary>
    /// 工具类
    /// </summary>
    public static class ToolServer
    {
        /// <summary>
        /// string扩展：判断string是否为空
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsNullorEmpty(this string str)
        {
            // As an extension method it can be called on a null reference, and then it returns
            // true.
            return string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// string扩展：判断string是否不为空
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsNotEmpty(this string str)
        {
            return !string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// string扩展：string转类型为 System.Single
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static float ToFloat(this string str)
        {
            // Trimming and comma removal run before the empty check, so " , " returns 0 and
            // "1,234.5" parses as 1234.5.
            str = str.Trim().Replace(",", "");//传之前可能会格式化，,要先全部去掉
            if (str.IsNullorEmpty())
            {
                return 0.0f;
            }
            float temFloat;
            // Text that still fails to parse returns 9.9e+37f instead of throwing, so callers
            // always get a number.
            if(float.TryParse(str,out temFloat))
            {
                return temFloat;
            }
            
            //出现这种转换错误比如{"Attempted to read or write protected memory. This is often an indication that other memory is corrupt." (System.String) 不作任何处理
            return 9.9e+37f;
        }

        /// <summary>
        /// 转int，主要针对string转int
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int ToInt(this string str)
        {
            int value;
            // A null or non-integer string throws a plain Exception carrying the text.
            if (int.TryParse(str, out value))
            {
                return value;
            }
            throw (new Exception("字符串转化int类型失败,string=" + str));
        }

        /// <summary>   
        /// 实现List类对象的深拷贝   
        /// </summary>  
        /// <typeparam name="T">列表子项类型</typeparam>
        /// <param name="List">需要备份的列表</param>  
        /// <returns>备份的列表</returns>   
        public static List<T> Clone<T>(object List)
        {
            // Round-trips the whole object graph through an in-memory BinaryFormatter stream, so
            // every object in it must be serializable. The result is null when the input is not a
            // List<T>.
            using (Stream objStream = new MemoryStream())
            {
                BinaryFormatter objBinaryFormatter = new BinaryFormatter();
                objBinaryFormatter.Serialize(objStream, List);
                // Serialize leaves the position at the end, so the stream must be rewound before
                // it is read back.
                objStream.Seek(0, SeekOrigin.Begin);
                return objBinaryFormatter.Deserialize(objStream) as List<T>;
            }
        }

        /// <summary>
        /// float扩展：value转特殊单位值字符串
        /// </summary>
        /// <param name="value">需要处理的值</param>
        /// <param name="standUnit">标准单位</param>
        /// <returns></returns>
        public static string ToHumanizedValue(float value, string standUnit)
        {
            // Without a unit, the value's plain ToString is returned unscaled.
            if (standUnit.IsNullorEmpty())
            {
                return value.ToString();
            }
            float temValue = 0f;
            string temUnit = "";
            int temSymbol = 1;

            if (value < 0)
            {
                temSymbol = -1;
                value = Math.Abs(value);
            }

            // Zero takes the nano branch: 0 with "V" gives "0.00nV". Example: -0.0025 with "V" is
            // taken as 0.0025, falls under 1, becomes 2.5 and prints "-2.50mV"; 1500 prints
            // "1.50KV".
            if (value < 0.000001f)
            {
                temValue = value * 1000000000;
                temUnit = "n" + standUnit;
            }
            else if (value < 0.001f)
            {
                temValue = value * 1000000;
                temUnit = "u" + standUnit;
            }
            else if (value < 1)
            {
                temValue = value * 1000;
                temUnit = "m" + standUnit;
            }
            else if (value >= 1000000)
            {
                temValue = value / 1000000;
                temUnit = "M" + standUnit;
            }
            else if (value >= 1000)
            {
                temValue = value / 1000;
                temUnit = "K" + standUnit;
            }
            else
            {
                temValue = value;
                temUnit = standUnit;
            }

            temValue *= temSymbol;
            return string.Format("{0}{1}", temValue.ToString("0.00"),  temUnit);//两位小数
        }

        /// <summary>
        /// float扩展：value转特殊单位值字符串(只处理正数,按档位返回)
        /// </summary>
        /// <param name="value">需要处理的值</param>
        /// <param name="toUp">true为向上取整,false为向下取整</param>
        /// <returns></returns>
        public static string ToPositiveHumanizedValue(float value,bool toUp = true)
        {
            float temValue = 0f;
            string temUnit = "";
            int temSymbol = 1;

            // Negative values keep their sign through temSymbol, so the result is not limited to
            // positive numbers.
            if (value < 0)
            {
                temSymbol = -1;
                value = Math.Abs(value);
            }

            // toUp only chooses which prefixes may apply. With it, values under 1 are not scaled,
            // so 0.0005 prints "0.0". Without it, 0.0005 prints "500.0u", 0.0025 prints "2.5m",
            // and there is no nano step.
            if (toUp)
            {
                if (value >= 1000000)
                {
                    temValue = value / 1000000;
                    temUnit = "M";
                }
                else if (value >= 1000)
                {
                    temValue = value / 1000;
                    temUnit = "K";
                }
                else
                {
                    temValue = value;
                    temUnit = "";
                }
            }
            else
            {
                if (value == 0)
                {
                    temValue = value;
                    temUnit = "";
                }
                else if (value < 0.001f)
                {
                    temValue = value * 1000000;
                    temUnit = "u";
                }
                else if (value < 1)
                {
                    temValue = value * 1000;
                    temUnit = "m";
                }
                else if (value >= 1000000)
                {
                    temValue = value / 1000000;
                    temUnit = "M";
                }
                else if (value >= 1000)
                {
                    temValue = value / 1000;
                    temUnit = "K";
                }
                else
                {
                    temValue = value;
                    temUnit = "";
                }
            }
            temValue *= temSymbol;
            return string.Format("{0}{1}", temValue.ToString("0.0"), temUnit);//一位小数
        }

        /// <summary>
        /// float扩展：按toUnit返回value处理后的value
        /// </summary>
        /// <param name="value">标准单位的值,比如2e-3，标准单位就是当前单位为KHz的值</param>
        /// <param name="toUnit">需要转换成的单位,比如MHz</param>
        /// <param name="standUnit">标准单位,比如Hz</param>
        /// <returns>按toUnit返回value处理后的value,比如value="2e-3",toUnit="u"则返回“2000uHz”</returns>
        public static string ToCustomValue(float value, string toUnit, string standUnit)
        {
            string returnstr;

            // The letters are tested in the order M, K, k, m, u, n, and the first one that toUnit
            // contains decides, so "MHz" means mega. Example: 2000 with "KHz" and "Hz" gives
            // "2KHz".
            if (toUnit.Contains("M"))
            {
                returnstr = string.Format("{0}{1}{2}", value / 1000000, "M", standUnit);
            }
            else if (toUnit.Contains("K"))
            {
                returnstr = string.Format("{0}{1}{2}", value / 1000, "K", standUnit);
            }
            else if (toUnit.Contains("k"))
            {
                returnstr = string.Format("{0}{1}{2}", value / 1000, "k", standUnit);
            }
            else if (toUnit.Contains("m"))
            {
                returnstr = string.Format("{0}{1}{2}", value * 1000, "m", standUnit);
            }
            else if (toUnit.Contains("u"))
            {
                returnstr = string.Format("{0}{1}{2}", value * 1000000, "u", standUnit);
            }
            else if (toUnit.Contains("n"))
            {
                returnstr = string.Format("{0}{1}{2}", value * 1000000000, "n", standUnit);
            }
            else
            {
                // A toUnit with none of these letters returns the unscaled value with standUnit,
                // formatted by the default float ToString.
                returnstr = string.Format("{0}{1}", value, standUnit);
            }
            return returnstr;
        }
        /// <summary>
        /// Same scaling as ToCustomValue, but only the number is returned, formatted with
        /// formatStr. The default pads to three integer digits, so 0.0025 with "mV" gives
        /// "002.5000".
        /// </summary>
        public static string ToCustomValuWithoutUnite(float standardValue,string toUnit, string formatStr ="000.0000")
        {
            string returnstr;

            if (toUnit.Contains("M"))
            {
                returnstr = (standardValue / 1000000).ToString(formatStr);
            }
            else if (toUnit.Contains("K"))
            {
                returnstr = (standardValue / 1000).ToString(formatStr);
            }
            else if (toUnit.Contains("k"))
            {
                returnstr = (standardValue / 1000).ToString(formatStr);
            }
            else if (toUnit.Contains("m"))
            {
                returnstr = (standardValue * 1000).ToString(formatStr);
            }
            else if (toUnit.Contains("u"))
            {
                returnstr = (standardValue * 1000*1000).ToString(formatStr);
            }
            else if (toUnit.Contains("n"))
            {
                returnstr = (standardValue * 1000*1000*1000).ToString(formatStr);
            }
            else
            {
                returnstr = standardValue.ToString(formatStr);
            }
            return returnstr;
        }

        /// <summary>
        /// 泛型扩展：判断枚举类是否为类型数值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="panelType"></param>
        /// <param name="typeList"></param>
        /// <returns></returns>
        public static bool In<T>(this T panelType,params T[] typeList) where T : class, new()
        {
            // Contains uses default equality, which for a class is reference equality unless
            // Equals is overridden; an empty typeList gives false.
            return typeList.Contains(panelType);
        }
        #region string数据 转换double
        public static bool    ChangeDataToFloat(string strData,out float floatNumber)
        {
            decimal temDecimalnumber = new decimal (0,0,0,false,1);
            try
            {
                // Only this exact text maps to 0 with a true result; the same number written any
                // other way goes on to decimal.Parse.
                if (strData == "9.900000E+37")
                {
                    floatNumber = 0;
                    return true;
                }
                if (strData.Contains("E") || strData.Contains("e"))
                {
                    // decimal holds at most about 7.9e28, so larger exponents throw
                    // OverflowException, and the catch returns false with 0.
                    temDecimalnumber = Convert.ToDecimal(decimal.Parse(strData.Trim(), System.Globalization.NumberStyles.Float));
                }
                else 
                {
                    // Without an exponent, decimal.Parse uses NumberStyles.Number, which accepts
                    // thousands separators but no exponent.
                    temDecimalnumber = decimal.Parse(strData);
                }
                // The decimal is turned into text and parsed again as a float, both in the current
                // culture.
                floatNumber = float.Parse(temDecimalnumber.ToString());

                return true;

            }
            catch (Exception)
            {
                floatNumber = 0;
                return false;
            }
        }
        #endregion


        /// <summary>
        /// float扩展：按unit分解value
        /// </summary>
        /// <param name="value">需要分解的值</param>
        /// <param name="returnValue">分解后的value</param>
        /// <param name="returnUnitLevel">分解后的value对应的unit枚举</param>
        public static void ToHumanizedValue(this float value, out float returnValue, out UnitLevel returnUnitLevel)//2015-10-28为了统一单位转换
        {
            // Uses the same thresholds as the string ToHumanizedValue, but 0 stays at std instead
            // of nano, and the result comes back as a number and a UnitLevel. Example: -0.0025
            // gives -2.5 with UnitLevel.m, and 2500000 gives 2.5 with UnitLevel.M.
            returnValue = 0f;
            returnUnitLevel = UnitLevel.std;

            int temSymbol = 1;

            if (value < 0)
            {
                temSymbol = -1;
                value = Math.Abs(value);
            }
            if (value == 0)
            {
                returnValue = value;
                returnUnitLevel = UnitLevel.std;
            }
            else if (value < 0.000001f)
            {
                returnValue = value * 1000000000;
                returnUnitLevel = UnitLevel.n;
            }
            else if (value < 0.001f)
            {
                returnValue = value * 1000000;
                returnUnitLevel = UnitLevel.u;
            }
            else if (value < 1)
            {
                returnValue = value * 1000;
                returnUnitLevel = UnitLevel.m;
            }
            else if (value >= 1000000)
            {
                returnValue = value / 1000000;
                returnUnitLevel = UnitLevel.M;
            }
            else if (value >= 1000)
            {
                returnValue = value / 1000;
                returnUnitLevel = UnitLevel.K;
            }
            else
            {
                returnValue = value;
                returnUnitLevel = UnitLevel.std;
            }

            returnValue *= temSymbol;
        }
    }
}
