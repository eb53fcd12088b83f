/// <summary>
/// Button codes are negative, so they can share a result value with non-negative indices.
/// </summary>
public enum DialogInterface
{
    /**
     * @brief     positive button
     */
    Positive = -1,

    /**
     * @brief     negative button
     */
    Negative = -2,

    /**
     * @brief     neutral button
     */
    Neutral = -3
}
