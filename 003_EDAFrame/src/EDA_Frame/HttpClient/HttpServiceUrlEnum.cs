/*
 * Names fourteen HTTP service entries as enum members, numbered from zero in declaration order.
 */
namespace EDA_Frame.HttpClient
{
    public enum HttpServiceUrlEnum
    {
        apibase,
        apiaccount,
        apistat,
        apicontacts,
        apipcbDing,
        apibom,
        apicommon,
        apiMarket,
        apiCompany,
        apiComponent,
        apiVips,
        apiItemreview,
        apiLibrarymodule,
        apiOutSourcing
    }
}
