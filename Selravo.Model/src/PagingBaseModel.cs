/*
 * Holds paging totals and neighbouring page numbers as plain settable integers; nothing here
 * computes or checks them, so whatever code fills the object must keep them consistent.
 */
namespace Selravo.Model
{
    /// <summary>
    /// Paginación base
    /// </summary>
    public class PagingBaseModel
    {
        /// <summary>
        /// Every field starts at zero, so an object that was never filled reports no pages, no
        /// records and zero for both neighbouring pages.
        /// </summary>
        private int countPage;

        /// <summary>
        /// Cantidad de páginas
        /// </summary>
        public int CountPage
        {
            get { return countPage; }
            set { countPage = value; }
        }

        private int previousPage;

        /// <summary>
        /// Página anterior
        /// </summary>
        public int PreviousPage
        {
            get { return previousPage; }
            set { previousPage = value; }
        }

        private int nextPage;

        /// <summary>
        /// Siguiente página
        /// </summary>
        public int NextPage
        {
            get { return nextPage; }
            set { nextPage = value; }
        }

        private int countRecord;

        /// <summary>
        /// Conta de registros
        /// </summary>
        public int CountRecord
        {
            get { return countRecord; }
            set { countRecord = value; }
        }

    }
}
