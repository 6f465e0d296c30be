using System;




namespace Zenritro.ZENLELIX.Business.ModelAdapters.Contract

{
    [Serializable]

    public class Mask

    {

        /// <summary>

        /// Задает регулярное выражение, используемое

        /// при проверке ответов.

        /// </summary>

        public String regexp;



        /// <summary>

        /// Задает текст предупреждающего сообщения,

        /// выдаваемого пользователю в случае, если

        /// введенный им ответ не соответствует регулярному

        /// выражению.

        /// </summary>

        public String warnmsg;

    }
}
