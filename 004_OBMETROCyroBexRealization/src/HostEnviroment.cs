/*
 * Returns ObmetroPublisher.Instance as the host environment's publisher on every access.
 */
using OBMETRO.SharedInterfaces.Specification;
using SharedInterfaces.Realization;

namespace OBMETRO.CyroBex.Realization
{
    public class HostEnviroment : IHostEnviroment
    {
        #region IHostEnviroment
        public IPublishSubject publisher
        {
            get { return ObmetroPublisher.Instance; }
        }
        #endregion
    }
}
