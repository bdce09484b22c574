/*
 * Three-way policy enum with implicit values: Allow is 0, Block is 1 and Warning is 2.
 */
namespace BS.BO.BatchNumber
{
    public enum NegativeBatchNo : int {
        Allow,
        Block,
        Warning
    }
}
