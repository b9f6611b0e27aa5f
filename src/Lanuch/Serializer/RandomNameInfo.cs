/*
 * Holds one entry of the name pool for a region: given name, family name, modifier word, language,
 * and the connector placed between name parts. All fields are serialized and private, with
 * read-only properties.
 */
using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 姓名库配置表类
    /// </summary>
    [Serializable]
    public class RandomNameInfo
    {
        [SerializeField]
        private string area;//区域名
        [SerializeField]
        private string firstname;//名
        [SerializeField]
        private string secondname;//姓
        [SerializeField]
        private string thirdname;//修饰词
        [SerializeField]
        private string languages;//国家语言
        /// <summary>
        /// Stored as its own field, so each entry carries its own separator between given name and
        /// family name.
        /// </summary>
        [SerializeField]
        private string connectchar;//名姓间的连接符

        public RandomNameInfo() { }
        /// <summary>
        /// 区域名
        /// </summary>
        public string Area
        {
            get { return area; }
        }
        /// <summary>
        /// FirstName returns the field commented as the given name, and SecondName returns the one
        /// commented as the family name.
        /// </summary>
        public string FirstName
        {
            get { return firstname; }
        }
        public string SecondName
        {
            get { return secondname; }
        }
        public string ThirdName
        {
            get { return thirdname; }
        }
        public string Languages
        {
            get { return languages; }
        }
        public string ConnectChar
        {
            get { return connectchar; }
        }
    }
}
