using MiveNex.Entity;

namespace MiveNex.DBProvider
{
	/// <summary>
	/// 数据库访问接口
	/// </summary>
    public interface IDBProvider<T>
        where T : class
    {
        /// <summary>
        /// 添加一条记录
        /// </summary>
        /// <param name="value">记录类</param>
        void Insert(T value);

        /// <summary>
        /// 删除一条记录
        /// </summary>
        void Delete(object keyValue);

        /// <summary>
        /// 按主键更新一条记录
        /// </summary>
        /// <param name="value">记录类</param>
        void Update(T value);

        /// <summary>
        /// 按主键查找一条记录
        /// </summary>
        /// <param name="keyValue">主键值</param>
        /// <returns>记录类</returns>
        T FindEntity(object keyValue);
    }
}
